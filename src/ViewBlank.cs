/*
 * An empty view that adds nothing to its base View.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewBlank : View
    {
    }
}
