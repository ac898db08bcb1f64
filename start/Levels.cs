// The demo level, built alike for every Level (scenes 2-22) and named as its Level says.
// The way to the exit runs right from the entry past the three bears; the hazards lie left of the entry.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Creates a child at x, y, sets its layer before adding the trigger box of the given size, and
    /// returns the component added; the layer defaults to 0.
    /// </summary>
    static T Trigger<T>(GameObject parent, string name, float x, float y, Vector3 size, int layer = 0) where T : Component
    {
        GameObject go = Child(parent, name, x, y);
        go.layer = layer;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Each light gets range 5, intensity 1 and a full 360-degree cone, set by field name.
    /// </summary>
    static VertexLight Light(GameObject parent, string name, float x, float y)
    {
        VertexLight light = Add<VertexLight>(parent, name, x, y);
        Set(light, "range", 5f);
        Set(light, "intensity", 1f);
        Set(light, "coneAngle", 360f);
        return light;
    }

    static void Lit(GameObject go)
    {
        // The MeshRenderer is added only if absent, so objects that already have one can be lit
        // too.
        if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
        Fill(go.AddComponent<CustomRenderer>());
    }

    static void BuildLevel(string name, int world)
    {
        slots.Clear();
        GameObject root = new GameObject(name);
        LevelManager manager = root.AddComponent<LevelManager>();
        // Lights first, so that the renderers find them as they are enabled.
        VertexLight neuronLight = Light(root, "light1", -6f, 2f);
        Light(root, "light2", 0f, 3f);
        Light(root, "light3", 5f, 3f);
        Light(root, "light4", 10f, 3f);
        Light(root, "light5", -14f, 3f);

        // The entry is at x 0, and the exit trigger is a 1 by 2 box at x 10.5.
        Set(manager, "entry", Add<LevelEntryPoint>(root, "entry", 0f, 0.5f));
        Set(manager, "exit", Trigger<LevelExitPoint>(root, "exit", 10.5f, 0.8f, new Vector3(1f, 2f, 1f)));
        for (int i = 1; i <= 3; i++)
        {
            // Bears go at x = 3i - 1, that is 2, 5 and 8, between the entry and the exit;
            // teddyIndex 0 to 2 picks each bear's sound.
            CollectibleBear bear = Trigger<CollectibleBear>(root, "bear" + i, 3f * i - 1f, 0.4f, new Vector3(0.5f, 0.5f, 1f));
            bear.gameObject.AddComponent<MeshRenderer>();
            Set(bear, "teddyIndex", i - 1);
            Set(manager, "bear" + i, bear);
        }
        // The track number is one past the world number, e.g. world 0 plays track 1.
        Set(manager, "musicTrack", world + 1);

        // The floor: a squishy spline mesh from the death zone to the squishy block under the exit.
        GameObject floor = Child(root, "floor");
        floor.layer = Constants.Layer_SquishyCollider;
        SplineMesh spline = floor.AddComponent<SplineMesh>();
        spline.splinePoints = new[] { new Vector2(-22f, 0f), new Vector2(-6f, 0f), new Vector2(9f, 0f) };
        floor.AddComponent<MeshFilter>();
        // The mesh is built before the collider takes spline.Mesh, so the collider gets the built
        // mesh.
        spline.BuildMeshFromEditor();
        MeshCollider floorCollider = floor.AddComponent<MeshCollider>();
        floorCollider.isTrigger = true;
        floorCollider.sharedMesh = spline.Mesh;
        SquishyMeshCollider squishyFloor = floor.AddComponent<SquishyMeshCollider>();
        Set(squishyFloor, "force", 20f);
        Fill(squishyFloor);
        Lit(floor);

        // Centred at (10.5, -0.5) and 3 by 1, the block spans x 9 to 12 with its top at y 0,
        // carrying on where the floor spline ends at x 9.
        Trigger<SquishyCollider>(root, "squishyBlock", 10.5f, -0.5f, new Vector3(3f, 1f, 1f), Constants.Layer_SquishyCollider);

        // The way to the exit: a flow zone pushing right and carrying particles, a spline mover, clouds.
        GradualFlowZone flow = Trigger<GradualFlowZone>(root, "flowZone", 5f, 1f, new Vector3(4f, 2f, 1f), Constants.Layer_Flow);
        Set(flow, "maxPower", 1.5f);
        Set(flow, "taperX", 0.5f);
        Set(flow, "taperY", 0.5f);
        // The component's own transform and box are handed to it by field.
        Set(flow, "transform", flow.transform);
        Set(flow, "boxCollider", flow.GetComponent<BoxCollider>());
        CustomParticleSystem particles = Add<CustomParticleSystem>(flow.gameObject, "flowParticles");
        particles.gameObject.AddComponent<MeshFilter>();
        particles.gameObject.AddComponent<MeshRenderer>();
        Set(particles, "flowzone", flow);
        Set(particles, "particleSizeMin", 0.05f);
        Set(particles, "particleSizeMax", 0.1f);
        Set(particles, "particleLifetimeMin", 1f);
        Set(particles, "particleLifetimeMax", 2f);
        Set(particles, "particleColorMin", new Color(1f, 0.5f, 0.5f, 0.5f));
        Set(particles, "particleColorMax", new Color(1f, 0.8f, 0.8f, 1f));
        Set(particles, "fadein", 0.2f);
        Set(particles, "fadeout", 0.3f);
        Set(particles, "emissionRate", 10f);
        Set(particles, "emissionRadius", 0.5f);
        Set(particles, "emissionPoint", new Vector2(-1.5f, 0f));
        Set(particles, "particleDrag", 0.5f);

        SplineMover mover = Add<SplineMover>(root, "splineMover", 3f, 3f);
        mover.splinePoints = new[] { new Vector2(0f, 0f), new Vector2(1f, 0.5f), new Vector2(2f, 0f) };
        Set(mover, "velocity", 0.25f);
        // The target rides the three-point arc back and forth at velocity 0.25.
        Set(mover, "pingPong", true);
        GameObject moverTarget = Child(mover.gameObject, "moverTarget");
        Lit(moverTarget);
        Set(mover, "targetObject", moverTarget.transform);
        Fill(mover);

        GameObject clouds = Child(root, "clouds", 0f, 5f);
        clouds.AddComponent<MeshRenderer>().sharedMaterial = Placeholder("cloudMaterial");
        clouds.AddComponent<CloudScroller>();

        // A rope over the way, caught with a jump. Left of the entry: an acid pool to jump over, a squishy cell, a neuron, a squishy surface, a net, a mosquito, a stabber.
        Rope rope = Trigger<Rope>(root, "rope", 6.5f, 3.3f, new Vector3(1f, 0.8f, 1f), Constants.Layer_Rope);
        // Moving the box 1.8 down puts its centre at y 1.5, spanning 1.1 to 1.9, within a jump of
        // the floor.
        rope.GetComponent<BoxCollider>().center = new Vector3(0f, -1.8f, 0f);
        Transform[] joints = new Transform[4];
        // All joints are children of the rope, each 0.8 lower, so the last (the attach point) is
        // 2.4 below the rope at y 0.9.
        for (int i = 0; i < joints.Length; i++) joints[i] = Child(rope.gameObject, "joint" + i, 0f, -0.8f * i).transform;
        Set(rope, "joints", joints);
        Set(rope, "attachPoint", joints[3]);

        // The pool is 0.5 wide, spanning x -2.75 to -2.25 just left of the entry, and kills with
        // the acid flag set.
        Set(Trigger<DeathZone>(root, "acidPool", -2.5f, 0f, new Vector3(0.5f, 0.4f, 1f)), "acid", true);

        SquishySphereCollider cell = Child(root, "cell", -4.5f, 1.9f).AddComponent<SquishySphereCollider>();
        cell.gameObject.layer = Constants.Layer_SquishyCollider;
        SphereCollider sphere = cell.gameObject.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        // A trigger sphere of radius 0.5 centred at (-4.5, 1.9).
        sphere.radius = 0.5f;
        cell.gameObject.AddComponent<MeshFilter>();
        CircleMesh circle = cell.gameObject.AddComponent<CircleMesh>();
        circle.BuildMeshFromEditor();
        Set(cell, "cm", circle);
        Lit(cell.gameObject);

        Neuron neuron = Trigger<Neuron>(root, "neuron", -6f, 0.5f, new Vector3(0.6f, 1f, 1f));

        GameObject surface = Child(root, "squishySurface", -7.5f, 0f);
        surface.layer = Constants.Layer_SquishySurface;
        Mesh surfaceMesh = new Mesh();
        // Top edge at y 0 and bottom at -0.3; two units wide, so the surface spans x -8.5 to -6.5.
        Vector3[] vertices = { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(-1f, -0.3f, 0f), new Vector3(1f, -0.3f, 0f) };
        surfaceMesh.vertices = vertices;
        surfaceMesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
        surfaceMesh.RecalculateBounds();
        MeshCollider surfaceCollider = surface.AddComponent<MeshCollider>();
        surfaceCollider.isTrigger = true;
        surfaceCollider.sharedMesh = surfaceMesh;
        SquishySurfaceCollider squishySurface = surface.AddComponent<SquishySurfaceCollider>();
        // The same vertices and up-facing normals are handed to the squishy surface, with force
        // 4.5.
        Set(squishySurface, "vertices", vertices);
        Set(squishySurface, "normals", surfaceMesh.normals);
        Set(squishySurface, "force", 4.5f);
        Fill(squishySurface);

        GameObject net = Child(root, "mosquitoNet", -9.5f, 1f);
        net.layer = Constants.Layer_MosquitoNet;
        BoxCollider netBox = net.AddComponent<BoxCollider>();
        netBox.isTrigger = true;
        // A 1.5 by 2.5 trigger on the net layer at (-9.5, 1).
        netBox.size = new Vector3(1.5f, 2.5f, 1f);

        MosquitoTrack track = Add<MosquitoTrack>(root, "mosquitoTrack", -13f, 2f);
        track.splinePoints = new[] { new Vector2(-2f, 0f), new Vector2(0f, 0.5f), new Vector2(2f, 0f) };
        // The mosquito starts at the track's first spline point, (-2, 0) relative to the track.
        MosquitoControl mosquito = Trigger<MosquitoControl>(track.gameObject, "mosquito", -2f, 0f, new Vector3(0.8f, 0.8f, 1f));
        mosquito.gameObject.AddComponent<Rigidbody>();
        // The Animator's "Deadly" parameter is set to 1.
        mosquito.gameObject.AddComponent<Animator>().SetFloat("Deadly", 1f);
        Set(mosquito, "mosquitoTrack", track);
        Fill(mosquito);

        // The neuron drives both the mosquito through this responder and neuronLight, between
        // intensity 0.5 and 2.
        Set(neuron.gameObject.AddComponent<NeuralMosquitoResponder>(), "mosquito", mosquito);
        Fill(neuron.GetComponent<NeuralMosquitoResponder>());
        NeuralLightResponder lightResponder = neuronLight.gameObject.AddComponent<NeuralLightResponder>();
        Set(lightResponder, "neuron", neuron);
        Set(lightResponder, "activationIntensity", 2f);
        Set(lightResponder, "deactivationIntensity", 0.5f);
        Fill(lightResponder);

        StabberBox stabber = Trigger<StabberBox>(root, "stabber", -18f, 1f, new Vector3(3f, 3f, 1f));
        StabberChain chain = Add<StabberChain>(stabber.gameObject, "stabberChain", 0f, 1f);
        Transform[] chainJoints = new Transform[5];
        Transform parent = chain.transform;
        // Each joint is a child of the one before, since parent is reassigned; the first sits at
        // the chain origin and each later one 0.3 higher, named stabber_01_Jnt to stabber_05_Jnt.
        for (int i = 0; i < chainJoints.Length; i++)
            parent = chainJoints[i] = Child(parent.gameObject, "stabber_0" + (i + 1) + "_Jnt", 0f, i == 0 ? 0f : 0.3f).transform;
        Set(chain, "jointChain", chainJoints);
        Set(chain, "stabberBox", stabber);
        Fill(chain);

        // Called last, once every hazard is in place.
        manager.SetDeathIDs();
    }
}
