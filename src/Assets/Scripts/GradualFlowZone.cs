/*
 * A flow zone that pushes along its transform's right axis at full maxPower in the interior and
 * fades linearly to zero across bands at the edges; its gameplay callbacks do nothing. The editor
 * gizmo draws a grid of short lines whose length and red level show the local strength.
 */
using UnityEngine;

public class GradualFlowZone: FlowZone, IGameplayBehaviour
{
	[SerializeField]
	private float taperX;
	[SerializeField]
	private float taperY;

	public void OnLevelComplete()
	{
	}

	public void OnLevelBegan()
	{
	}

	public void ResetLevel()
	{
	}

	public void OnPlayerDeath()
	{
	}

	// Gets the flow at the given position. Input is local position in the flowzone.
	public override Vector2 GetFlow(Vector2 localPos)
	{
		// taperX and taperY are the fraction of each full size given to the two edge bands
		// together. With width 10 and taperX 0.2, the bands are 1 unit wide and the interior
		// half-width is 4, so |x| 4.5 gives a coefficient of 0.5 and |x| 5 gives 0. A taper of 0
		// divides by zero, and Clamp01 turns the resulting infinity into an immediate drop to 0
		// outside the interior.
		Vector2 dimensions = boxCollider.size;
			
		float xTaperVal = Mathf.Abs(localPos.x);
		float yTaperVal = Mathf.Abs(localPos.y);

		float taperWidthX = (taperX * 0.5f) * dimensions.x;
		float taperWidthY = (taperY * 0.5f) * dimensions.y;

		float interiorWidthX = (0.5f * dimensions.x) - taperWidthX;
		float interiorWidthY = (0.5f * dimensions.y) - taperWidthY;

		float coefficient = 1.0f;
		
		if(xTaperVal > interiorWidthX)
			coefficient *= (1.0f - Mathf.Clamp01((xTaperVal - interiorWidthX)/taperWidthX));
		if(yTaperVal > interiorWidthY)
			coefficient *= (1.0f - Mathf.Clamp01((yTaperVal - interiorWidthY)/taperWidthY));

		return coefficient * maxPower * transform.right;
	}

	public override Vector2 MaxFlow()
	{
		return GetFlow(Vector2.zero);
	}

	void OnDrawGizmos()
    {
		if(showFlowMap)
		{
			Vector2 dimensions = boxCollider.size;

			// The grid has two columns per unit of width and four rows per unit of height, with
			// the sizes truncated to integers.
			int numRays = 2 * (int)dimensions.x;
			int numVerticalSteps = 4 * (int)dimensions.y;

			float flowPower = 0.0f;

			Vector2 rayStart = new Vector2(-dimensions.x * 0.5f, -dimensions.y * 0.5f);

			for(int i = 0; i < numRays; i++)
			{
				float verticalStep = -dimensions.y * 0.5f;
				for(int j = 0; j < numVerticalSteps; j++)
				{
					Vector2 origin = new Vector2(rayStart.x, verticalStep);
					flowPower = GetFlow(origin).magnitude/maxPower;

					Vector2 lineEnd = new Vector2(rayStart.x + flowPower * 0.2f + 0.05f, verticalStep);
				
					Gizmos.color = new Color(flowPower, 1, 1);
					Gizmos.DrawLine(transform.TransformPoint(origin), transform.TransformPoint(lineEnd));

					verticalStep += dimensions.y/numVerticalSteps;
				}
				
				rayStart.x += dimensions.x / numRays;
			}
		}
    }
}
