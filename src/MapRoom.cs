/*
 * Stores two Vector2i points for a room; nothing checks their ordering.
 */
using UnityEngine;

namespace QualeVel{
  public class MapRoom{
    public Vector2i UpperRight;
    public Vector2i LowerLeft;
  }
}
