/*
 * Moves the renderer material's main texture offset by speed per second, either wrapping or
 * stopping at the edge.
 */
using UnityEngine;

class ScrollingUVs : MonoBehaviour
{
    public Vector2 speed = Vector2.zero;
    public bool clampScroll;
    private bool completeX;
    private bool completeY;

    void Update()
    {
        if (completeX && completeY)
        {
            return;
        }

        Vector2 inc = renderer.material.mainTextureOffset;
        Vector2 deltaSpeed = speed * Time.deltaTime;

        // With clamping, each axis stops for good once its offset leaves (-1, 1), and Update
        // returns early after both stop. Example: speed 0.5 from 0 passes 1 after about 2 s, then
        // stays just past it.
        if (clampScroll)
        {
            if (inc.x > -1 && inc.x < 1)
            {
                inc.x = inc.x + deltaSpeed.x;
            }
            else
            {
                completeX = true;
            }

            if (inc.y > -1 && inc.y < 1)
            {
                inc.y = inc.y + deltaSpeed.y;
            }
            else
            {
                completeY = true;
            }
        }
        else 
        {
            // C# % keeps the sign, so a negative speed gives offsets in (-1, 0] rather than (0,
            // 1).
            inc.x = (inc.x + deltaSpeed.x) % 1.0f;
            inc.y = (inc.y + deltaSpeed.y) % 1.0f;
        }

        renderer.material.mainTextureOffset = inc;
    }


}
