/*
 * Snaps a horizontally scrolled content rect to points spacing apart, from 0 down to -spacing *
 * (numElements - 1). Dragging stops the snap. Releasing picks the nearest point and eases toward
 * it each frame, and the content is then clamped to the range, with the ScrollRect's velocity
 * stopped at either end. With useMomentum the target is recomputed every frame from the current
 * position, and TapSnapPos, when not -1, overrides it until reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollViewSnap : UIBehaviour, IEndDragHandler /* for snapping to elements */, IDragHandler  /* for detecting dragging with mouse*/
{
    public RectTransform contentRect;
    public int numElements;
    public float spacing;
    public float maxRestingSpeed;
    public float scrollSpeed = 10f;
    private ScrollRect scroll;
    private bool LerpH = true; // if lerping
    public bool useMomentum = false;
    private float targetH; // smoothly snap to exact pos
    private float minPosition;
    private float maxPosition;
    private float halfSpacing;
    private float lastX;
    private float moveDelta;

    public float TapSnapPos { get; set; }
    public bool Locked { get; set; }

    public bool Resting
    {
        get
        {
            return moveDelta < maxRestingSpeed;
        }
    }

    // Use this for initialization
    void Start()
    {
        scroll = GetComponent<ScrollRect>();
        maxPosition = 0;
        // For example, spacing 200 and five elements give a range of -800 to 0.
        minPosition = -spacing * (numElements - 1);
        halfSpacing = spacing * 0.5f;
        Locked = false;
        TapSnapPos = -1f;      
        lastX = contentRect.anchoredPosition.x;
    }

    void SetToStart()
    {
        TapSnapPos = -300f;
    }

    // Update is called once per frame
    void Update()
    {
        // lock / unlock interactive snapping
        if( Input.GetKeyDown( KeyCode.L ) )
        {
            Locked = ! Locked;
        }
        // LerpH is false during a drag or after the plain snap arrives; Locked stops all easing.
        if ( ! LerpH || Locked )
        {
            return;
        }

        // Find position of anchored contentRect (which contains contents) and sets it to target (targetH)
        if ( useMomentum )
        {
            LerpScrollWithMomentum();
        }
        else
        { 
            LerpScroll();
        }
        ClampPosition();
    }

    private void LerpScrollWithMomentum()
    {
        // if snaping from tap
        if( TapSnapPos != -1f )
        {
            targetH = TapSnapPos;
            // check if arrived
            if (NearestPoint(contentRect.anchoredPosition.x) == TapSnapPos)
            {
                TapSnapPos = -1f;
            }
        }

        else
        {
            targetH = NearestPoint(contentRect.anchoredPosition.x);
        }

        // Lerp moves a scrollSpeed * deltaTime share of the remaining gap, about a sixth per frame
        // at speed 10 and 60 frames per second; the y position is pinned to 0.
        contentRect.anchoredPosition = new Vector2(
            Mathf.Lerp(
                contentRect.anchoredPosition.x, 
                targetH, 
                scrollSpeed * Time.deltaTime
            ), 
            0
        );

        // moveDelta is this frame's movement, which Resting compares with maxRestingSpeed.
        moveDelta = Mathf.Abs(contentRect.anchoredPosition.x - lastX);
        lastX = contentRect.anchoredPosition.x;
    }

    private void LerpScroll()
    {
        contentRect.anchoredPosition = new Vector2(
            Mathf.Lerp(
                contentRect.anchoredPosition.x, 
                targetH, 
                scrollSpeed * Time.deltaTime
            ), 
            0
        );

        // Rounding lets the ease finish within half a unit of the integer target, after which
        // Update stops moving the content.
        if (Mathf.Round(contentRect.anchoredPosition.x) == targetH)
        {
            LerpH = false;
        }
    }

    void ClampPosition()
    {
        if (contentRect.anchoredPosition.x > maxPosition)
        {
            contentRect.anchoredPosition = new Vector2(maxPosition, 0);
            scroll.velocity = Vector2.zero;
        }

        if (contentRect.anchoredPosition.x < minPosition)
        {
            contentRect.anchoredPosition = new Vector2(minPosition, 0);
            scroll.velocity = Vector2.zero;
        }
    }

    // whenever we finish dragging assign new target pos to index
    public void OnEndDrag(PointerEventData eventData)
    {
        targetH = NearestPoint(contentRect.anchoredPosition.x);
        LerpH = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        LerpH = false;
    }

    private float NearestPoint( float f )
    {
        // Uses the absolute value because positions in range are 0 or negative. With spacing 200,
        // -250 has a remainder of 50 and snaps to -200, while -350 has a remainder of 150 and
        // snaps to -400.
        float rounded = Mathf.Round( f );
        float retValue = targetH;

        float mod = Mathf.Repeat( Mathf.Abs(rounded) , spacing );

        // A remainder of exactly half the spacing matches neither branch and keeps the current
        // target.
        if (mod > halfSpacing)
            retValue = rounded - ( -mod + spacing );

        else if (mod < halfSpacing)
            retValue = rounded + mod;

        // this is to cover situations where the value gets to 0,
        // eg: spacing = -130 and mod = 0 -> rounded should be 0
        if ( float.IsNaN(retValue) )
        {
            retValue = targetH;
        }

        return retValue;
    }

}
