/*
 * Moves axis-aligned boxes on a UI canvas by Verlet integration, keeping the current and previous
 * position so velocity is their difference. Callers step each box with UpdatePosition, separate
 * overlapping pairs with CollisionTest, then copy the result to the RectTransform with
 * UpdateUIPosition, since the first two never touch the transform.
 */
using UnityEngine;

public class AABox : MonoBehaviour
{
    public const float STOP_EPSILON = 0.01f;

    public int m_Width;

    public int m_Height;

    public float m_InvMass;

    public float m_Damping = 1f;

    private Vector2 mPosition;

    private Vector2 mOldPosition;

    public Vector2 acceleration { get; set; }

    public Vector2 position
    {
        get
        {
            return mPosition;
        }
        set
        {
            // Setting both positions gives zero velocity, so assigning a position places the box
            // at rest.
            mPosition = mOldPosition = value;
            (transform as RectTransform).anchoredPosition = value;
        }
    }

    public Vector2 velocity
    {
        get
        {
            return mPosition - mOldPosition;
        }
        set
        {
            mOldPosition = mPosition - value;
        }
    }

    // Use this for initialization
    void Start ()
    {
        mPosition = mOldPosition = (transform as RectTransform).anchoredPosition;
	}
	
	public void UpdatePosition (float dt)
    {
        Vector2 tmp = mPosition;
        // Example: position 10, old 8, damping 0.9 and no acceleration give 10 + 2 × 0.9 = 11.8.
        mPosition += (mPosition - mOldPosition) * m_Damping + acceleration * dt * dt;
        mOldPosition = tmp;
	}

    public bool CollisionTest(AABox other)
    {
        float minCrossedDistance = float.MaxValue;
        Vector2 minCrossedDirection = Vector2.zero;

        // A non-negative result means a gap on this axis, so the boxes do not touch; half-extents
        // use integer division, so a width of 5 gives 2.
        float xCrossedDistance = IntervalDistance(mPosition.x - m_Width / 2, mPosition.x + m_Width / 2,
                other.mPosition.x - other.m_Width / 2, other.mPosition.x + other.m_Width /2);

        if (xCrossedDistance >= 0)
        {
            return false;
        }

        minCrossedDistance = Mathf.Abs(xCrossedDistance);
        minCrossedDirection.Set(minCrossedDistance, 0f);


        float yCrossedDistance = IntervalDistance(mPosition.y - m_Height / 2, mPosition.y + m_Height / 2,
                other.mPosition.y - other.m_Height / 2, other.mPosition.y + other.m_Height / 2);

        if(yCrossedDistance >= 0)
        {
            return false;
        }

        if (minCrossedDistance > Mathf.Abs(yCrossedDistance))
        {
            minCrossedDistance = Mathf.Abs(yCrossedDistance);
            minCrossedDirection.Set(0, minCrossedDistance);
        }

        // 确定方向
        if (Vector2.Dot(mPosition - other.mPosition, minCrossedDirection) < 0)
        {
            // Makes the push point from other toward this box.
            minCrossedDirection = -minCrossedDirection;
        }

        // 只有假设，与碰撞体的速度无关，若要与速度有关，需要考虑Time（因为动作总要有执行时间的，不可能同时发生，距离差时间）
        float weight = m_InvMass + other.m_InvMass > 0 ? 1 / (m_InvMass + other.m_InvMass) : 0.5f;

        // With inverse masses 1 and 1 the weight is 0.5, so each box moves half the overlap; a box
        // with inverse mass 0 stays put. Only mPosition moves, so the push also becomes velocity
        // on the next step.
        mPosition += minCrossedDirection * m_InvMass * weight;
        other.mPosition -= minCrossedDirection * other.m_InvMass * weight;

        return true;
    }

    public void UpdateUIPosition()
    {
        (transform as RectTransform).anchoredPosition = mPosition;
    }

    public bool IsStopped()
    {
        return (mPosition - mOldPosition).magnitude < STOP_EPSILON;
    }

    /// <summary>
    /// Orders the intervals by their minimum and returns the gap between them; a negative value
    /// means overlap, e.g. [0,4] and [3,7] give -1.
    /// </summary>
    private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
    {
        if(minA < minB)
        {
            return minB - maxA;
        }
        else
        {
            return minA - maxB;
        }
    }
}
