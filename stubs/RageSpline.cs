// Stand-in for the RageSpline asset (an outside asset, not rebuilt here): the spline is a line
// through points given in the object's own space, measured along its length from 0 to 1.
using UnityEngine;

public interface IRageSpline
{
	float GetNearestSplinePositionWorldSpace(Vector3 position, int accuracy);
	float GetLength();
	Vector3 GetNormal(float splinePosition);
	Vector3 GetPositionWorldSpace(float splinePosition);
}

public class RageSpline : MonoBehaviour, IRageSpline
{
	public Vector3[] m_Points = new Vector3[0];

	Vector3 WorldPoint(int index) { return transform.position + transform.rotation * m_Points[index]; }

	public float GetLength()
	{
		float length = 0f;
		for(int i = 1; i < m_Points.Length; i++)
			length += Vector3.Distance(WorldPoint(i - 1), WorldPoint(i));
		return length;
	}

	/// <summary>The segment that holds the spline position, and how far along it that is.</summary>
	int Segment(float splinePosition, out float along)
	{
		float remaining = Mathf.Clamp01(splinePosition) * GetLength();
		for(int i = 1; i < m_Points.Length; i++) {
			float length = Vector3.Distance(WorldPoint(i - 1), WorldPoint(i));
			if(remaining <= length || i == m_Points.Length - 1) {
				along = length > 0f ? Mathf.Clamp01(remaining / length) : 0f;
				return i;
			}
			remaining -= length;
		}
		along = 0f;
		return 1;
	}

	public Vector3 GetPositionWorldSpace(float splinePosition)
	{
		float along;
		int i = Segment(splinePosition, out along);
		return Vector3.Lerp(WorldPoint(i - 1), WorldPoint(i), along);
	}

	/// <summary>The unit normal at the spline position: its tangent turned a quarter left about z.</summary>
	public Vector3 GetNormal(float splinePosition)
	{
		float along;
		int i = Segment(splinePosition, out along);
		return Vector3.Cross(Vector3.forward, WorldPoint(i) - WorldPoint(i - 1)).normalized;
	}

	/// <summary>Of accuracy + 1 even steps along the spline, the one nearest the position.</summary>
	public float GetNearestSplinePositionWorldSpace(Vector3 position, int accuracy)
	{
		float nearest = 0f, nearestDistance = float.PositiveInfinity;
		for(int step = 0; step <= accuracy; step++) {
			float splinePosition = (float)step / accuracy;
			float distance = Vector3.Distance(GetPositionWorldSpace(splinePosition), position);
			if(distance < nearestDistance) {
				nearest = splinePosition;
				nearestDistance = distance;
			}
		}
		return nearest;
	}
}
