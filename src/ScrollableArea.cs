/*
 * Lets touch drags and timed moves pan a world-space area, clamping its local position to limits
 * derived from its box collider and the main camera. Start subscribes to the shared touch events
 * and OnDestroy unsubscribes them; InitBound must run after Start, because it uses the cached
 * camera. A touch sends OnPress to the nearest collider it hits, and a drag moves the area only
 * once OnPress has set the controlled flag. On release, the last frame's movement becomes a fling
 * velocity that Update applies and FixedUpdate decays. Every position change goes through the
 * clamping property, which also moves the transform and raises OnPosChanged.
 */
using System;
using System.Collections;
using UnityEngine;
/// <summary>
/// InitBound reads its limits from this collider, so the component has to be present.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ScrollableArea : MonoBehaviour
{
    public delegate void vector2Delegate(Vector2 pos);

    public bool verticalScroll;

    public bool horizontalScroll = true;

    public AnimationCurve moveCurve;

    public ScrollableArea.vector2Delegate OnPosChanged;

    private BoxCollider bcol;

    private Vector2 _scrollPosition;

    /// <summary>
    /// The limits stay zero until InitBound runs, and an axis whose scrolling is off keeps zero
    /// limits, so that axis is pinned at 0.
    /// </summary>
    private float xMin;

    private float xMax;

    private float yMin;

    private float yMax;

    private Camera currentCam;

    private bool controlled;

    /// <summary>
    /// World units per screen pixel, so finger movement maps to the same distance in the world.
    /// </summary>
    private float screenFactor = 1f;

    private Vector2 initScrollPos;

    [HideInInspector]
    public Vector2 initMousePos;

    /// <summary>
    /// -1 means no finger is being tracked; only one finger drives the area at a time.
    /// </summary>
    private int fingerId = -1;

    private Vector2 flingVelocity;

    /// <summary>
    /// Stays zero until a drag frame records a position, which tells OnEnd whether there was any
    /// movement to fling.
    /// </summary>
    private Vector2 lastTouchPos;

    public bool Interactive
    {
        get;
        set;
    }

    public Vector2 scrollPosition
    {
        get
        {
            return this._scrollPosition;
        }
        set
        {
            // Only a changed value is applied; it is clamped, written to the transform and then
            // reported to listeners.
            if (value != this._scrollPosition) {
                this._scrollPosition = new Vector2(Mathf.Clamp(value.x, this.xMin, this.xMax), Mathf.Clamp(value.y, this.yMin, this.yMax));
                base.transform.localPosition = this._scrollPosition;
                if (this.OnPosChanged != null) {
                    this.OnPosChanged(this._scrollPosition);
                }
            }
        }
    }

    private void Start() {
        this.currentCam = Camera.main;
        ELRENORInputControl.EventControlMove += new ELRENORInputControl.elrenorTouchDelegate(this.OnDrag);
        ELRENORInputControl.EventTouchStart += new ELRENORInputControl.elrenorTouchDelegate(this.OnStart);
        ELRENORInputControl.EventTouchEnd += new ELRENORInputControl.elrenorTouchDelegate(this.OnEnd);
    }

    /// <summary>
    /// With a collider 20 wide centred at 0, orthographicSize 5 and aspect 1.6, halfWidth is 8, so
    /// xMin is -2 and xMax is 2, which keeps the screen edge inside the collider. The area then
    /// starts at its maximum corner.
    /// </summary>
    public void InitBound() {
        this.bcol = (base.collider as BoxCollider);
        float orthographicSize = this.currentCam.orthographicSize;
        float halfWidth = orthographicSize * this.currentCam.aspect;
        if (this.horizontalScroll) {
            this.xMin = -(this.bcol.size.x * 0.5f + this.bcol.center.x) + halfWidth;
            this.xMax = this.bcol.size.x * 0.5f - this.bcol.center.x - halfWidth;
        }
        if (this.verticalScroll) {
            this.yMin = -(this.bcol.size.y * 0.5f + this.bcol.center.y) + orthographicSize;
            this.yMax = this.bcol.size.y * 0.5f - this.bcol.center.y - orthographicSize;
        }
        this.scrollPosition = new Vector2(this.xMax, this.yMax);
        // For example, customSize 5 on an 800-pixel-high screen gives 5 / 400 = 0.0125 units per
        // pixel.
        this.screenFactor = KView.instance.customSize / ((float)Screen.height * 0.5f);
    }

    public IEnumerator MoveTo(Vector3 pos, float scrollSpeed) {
        Vector2 initPos = this.scrollPosition;
        // The target is negated because the content moves the opposite way to bring that point
        // into view.
        Vector2 destination = new Vector2(-pos.x, -pos.y);
        if (!this.verticalScroll) {
            destination.y = initPos.y;
        }
        if (!this.horizontalScroll) {
            destination.x = initPos.x;
        }
        if (scrollSpeed > 0f) {
            float timer = 0f;
            // The duration is distance over speed plus one second; a distance of 10 at speed 5
            // takes 3 seconds. A speed of zero or less leaves the position unchanged.
            float travelTime = Vector2.Distance(initPos, destination) / scrollSpeed;
            travelTime += 1f;
            Debug.Log("Traveling to : " + pos + " during " + travelTime);
            while (timer < travelTime) {
                Vector2 targetPos = Vector2.Lerp(initPos, destination, this.moveCurve.Evaluate(timer / travelTime));
                this.scrollPosition = targetPos;
                // The setter has already clamped the position; the move stops as soon as the
                // interpolated target falls outside the limits.
                if (targetPos.x < this.xMin || targetPos.x > this.xMax || targetPos.y < this.yMin || targetPos.y > this.yMax) {
                    break;
                }
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
            }
        }
        yield break;
    }

    public void OnPress() {
        this.controlled = true;
    }

    public void OnRelease() {
        this.controlled = false;
    }

    /// <summary>
    /// Only a touch that starts while no finger is tracked is taken. Its start state is stored, and
    /// the hit nearest to the camera receives OnPress, which may be this area itself or a child
    /// element.
    /// </summary>
    private void OnStart(ELRENORTouch touch) {
        if (!this.Interactive) {
            this.fingerId = -1;
            return;
        }
        if (this.fingerId < 0) {
            this.lastTouchPos = Vector2.zero;
            this.fingerId = touch.fingerId;
            this.initScrollPos = this.scrollPosition;
            this.initMousePos = touch.position;
            this.flingVelocity = Vector2.zero;
            Ray ray = this.currentCam.ScreenPointToRay(touch.position);
            int cullingMask = this.currentCam.cullingMask;
            float rayLength = this.currentCam.farClipPlane - this.currentCam.nearClipPlane;
            RaycastHit[] hits = Physics.RaycastAll(ray, rayLength, cullingMask);
            if (hits.Length > 0) {
                Array.Sort<RaycastHit>(hits, (RaycastHit r1, RaycastHit r2) => r1.distance.CompareTo(r2.distance));
                hits[0].collider.gameObject.SendMessage("OnPress", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    /// <summary>
    /// Only the tracked finger ends the gesture; the release goes to whatever is nearest under the
    /// finger at that moment, not necessarily the object that was pressed.
    /// </summary>
    private void OnEnd(ELRENORTouch touch) {
        if (!this.Interactive) {
            this.fingerId = -1;
            return;
        }
        if (this.fingerId == touch.fingerId) {
            Debug.Log("OnEnd");
            Ray ray = this.currentCam.ScreenPointToRay(touch.position);
            int cullingMask = this.currentCam.cullingMask;
            float rayLength = this.currentCam.farClipPlane - this.currentCam.nearClipPlane;
            RaycastHit[] hits = Physics.RaycastAll(ray, rayLength, cullingMask);
            if (hits.Length > 0) {
                Array.Sort<RaycastHit>(hits, (RaycastHit r1, RaycastHit r2) => r1.distance.CompareTo(r2.distance));
                hits[0].collider.gameObject.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
            }
            if (this.lastTouchPos != Vector2.zero) {
                // The last frame's movement, turned from screen pixels into world units as a drag
                // is, becomes the fling velocity applied each Update.
                this.flingVelocity = (touch.position - this.lastTouchPos) * this.screenFactor;
            } else {
                this.flingVelocity = Vector2.zero;
            }
            this.fingerId = -1;
        }
    }

    /// <summary>
    /// The velocity is applied once per rendered frame, but decays by 5% per physics step.
    /// </summary>
    private void Update() {
        this.scrollPosition += this.flingVelocity;
    }

    private void FixedUpdate() {
        this.flingVelocity *= 0.95f;
    }

    /// <summary>
    /// Each drag sets the position relative to where the touch began rather than adding up frame
    /// deltas, so small errors do not build up.
    /// </summary>
    private void OnDrag(ELRENORTouch touch) {
        if (!this.Interactive) {
            this.fingerId = -1;
            return;
        }
        if (this.controlled && this.fingerId == touch.fingerId) {
            this.scrollPosition = this.initScrollPos + (touch.position - this.initMousePos) * this.screenFactor;
            this.lastTouchPos = touch.position;
        }
    }
    /// <summary>
    /// The events are static, so without unsubscribing they would keep calling into this destroyed
    /// component.
    /// </summary>
    private void OnDestroy() {
        ELRENORInputControl.EventControlMove -= new ELRENORInputControl.elrenorTouchDelegate(this.OnDrag);
        ELRENORInputControl.EventTouchStart -= new ELRENORInputControl.elrenorTouchDelegate(this.OnStart);
        ELRENORInputControl.EventTouchEnd -= new ELRENORInputControl.elrenorTouchDelegate(this.OnEnd);
    }
}
