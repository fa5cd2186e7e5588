/*
 * Defines five lanes 2 units apart, at x = -4, -2, 0, 2 and 4, with an index enum, and converts
 * between positions and lanes. GetClosestLane finds the next lane in a move direction, or the
 * nearest lane when the direction is zero.
 */
using UnityEngine;

public static class Lane
{
    /// <summary>
    /// These read the LEFT and RIGHT indices, which give -2 and 2, not the outer lanes at -4 and 4.
    /// </summary>
    public static float LEFT_MOST { get { return POSITIONS[(int)Lane.Index.LEFT]; } }
    public static float RIGHT_MOST { get { return POSITIONS[(int)Lane.Index.RIGHT]; } }

    public const float          WIDTH = 2.0f;
    public const int            COUNT = 5;
    public static readonly float[] POSITIONS = new float[]
    {
        -2.0f * WIDTH,
        -1.0f * WIDTH,
        0.0f,
        1.0f * WIDTH,
        2.0f * WIDTH
    };

    public enum Index
    {
        NONE        = -1,
        OUTER_LEFT  = 0,
        LEFT        = 1,
        CENTER      = 2,
        RIGHT       = 3,
        OUTER_RIGHT = 4,
        MAX         = 5
    }

    public static Lane.Index GetLane(float _position)
    {
        for(int i=0; i<POSITIONS.Length; ++i)
        {
            // Only a position sitting on a lane matches; any position between lanes gives NONE.
            if(Mathf.Approximately(_position, POSITIONS[i]))
            {
                return (Lane.Index)i;
            }
        }

        return Lane.Index.NONE;
    }

    public static float GetRandomPosition()
    {
        int posIndex = UnityEngine.Random.Range((int)Index.LEFT, (int)Index.RIGHT);

        return POSITIONS[posIndex];
    }

    public static Lane.Index GetTargetLane(Lane.Index _lane, int _moveDirection)
    {
        // The result is not clamped: moving left from OUTER_LEFT gives NONE and moving right from
        // OUTER_RIGHT gives MAX, so callers must check the result.
        int moveStep = (int)_lane + _moveDirection;
        return (Lane.Index)moveStep;
    }

    public static float GetClosestLane(float _position, int _direction)
    {
        // Any larger step is reduced to its sign, so -3 becomes -1.
        if(Mathf.Abs(_direction) > 1)
        {
            _direction /= Mathf.Abs(_direction);
        }

        // A negative direction returns the nearest lane strictly to the left and a positive one
        // the nearest lane strictly to the right; from position 1 that is 0 and 2. If there is no
        // such lane, float.MaxValue is returned.
        if(_direction < 0)
        {
            for(int i=POSITIONS.Length-1; i>=0; --i)
            {
                if(POSITIONS[i] < _position)
                {
                    return POSITIONS[i];
                }
            }
        }
        else if(_direction > 0)
        {
            for(int i=0; i<COUNT; ++i)
            {
                if(POSITIONS[i] > _position)
                {
                    return POSITIONS[i];
                }
            }
        }
        else
        {
            float closestLane = float.MaxValue;
            for(int i=0; i<COUNT; ++i)
            {
                // The strict < keeps the first of two equal distances, so position 1 with
                // direction 0 returns 0, not 2.
                if(Mathf.Abs(POSITIONS[i] - _position) < Mathf.Abs(closestLane - _position))
                {
                    closestLane = POSITIONS[i];
                }
            }

            return closestLane;
        }

        return float.MaxValue;
    }
}
