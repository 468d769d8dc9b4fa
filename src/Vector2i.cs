/*
 * Holds a pair of integer x and y values, set together by the constructor.
 */
using UnityEngine;

public class Vector2i
{
    public int x;
    public int y;
    public Vector2i(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}
