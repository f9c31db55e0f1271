/*
 * Drives one disc-shaped node through its Animator. Setup picks a text, symbol or button look and
 * writes the id into a TextMesh or the SYMBOL parameter. The intro, outro and highlight methods
 * only set Animator triggers and bools, and the overlay methods toggle a child object. A node made
 * a wanderer drifts around an anchor position, but only after the usher animation layer reaches
 * its done state; it steers with Rigidbody forces at a capped speed. Awake must run before any
 * other call, because every method reads the cached Animator, Transform or TextMesh.
 */
using UnityEngine;

public class DiscNodeController : MonoBehaviour
{
    private Transform _transform;
    private Animator _animator;
    private TextMesh _textMesh;
    public GameObject refDropShadow;
    public TextMesh refTextMesh;
    public GameObject refSymbol;
    public GameObject refOverlay;
    public SpriteRenderer refCircle;
    public Animator refAnimator => _animator;
    private Vector3 originalLocalPosition;
    private Vector3 currentVelocity;

    private string _id;
    private DiscNodeTypes _disctype;
    private bool _isWanderer = false;
    private bool _isWandererStarted = false;
    /// <summary>
    /// Used both as the wander speed cap and as the per-frame chance of picking a new random
    /// heading in Update.
    /// </summary>
    private const float SCALAR_VELOCITY = 0.1f;
    /// <summary>
    /// Radius around the anchor position beyond which a wanderer is steered straight back.
    /// </summary>
    private const float MAX_DISTANCE = .25f;
    /// <summary>
    /// Animator layer index that IsUsherDone reads.
    /// </summary>
    private const int LAYER_USHER = 4;

    /// <summary>
    /// Values are cast to int and written to the Animator PLACEHOLDER parameter, so the declared
    /// order sets each number; OFF is 0.
    /// </summary>
    public enum PlaceHolderStates
    {
        OFF,
        EMPTY,
        NEXT,
        WRONG,
        TBTOVERLAY,
        TBTQUESTION,
        TMTHIDDEN,
    }

    void Awake()
    {
        this._transform = transform;
        this._animator = this.GetComponent<Animator>();
        this._textMesh = this.GetComponentInChildren<TextMesh>();
    }

    public void StartOutro()
    {
        this._animator.SetTrigger(AnimatorHashes.USHER_OUTRO);
    }

    public void StartIntro()
    {
        this._animator.SetTrigger(AnimatorHashes.USHER_INTRO);
    }

    public void SkipIntro()
    {
        this._animator.SetTrigger(AnimatorHashes.USHER_DONE);
    }

    /// <summary>
    /// Once this becomes true it stays true, so the Animator state is no longer queried after the
    /// usher layer first reaches its done state.
    /// </summary>
    private bool _cachedUsherDone = false;
    public bool IsUsherDone()
    {
        return _cachedUsherDone = _cachedUsherDone ||
            this._animator.GetCurrentAnimatorStateInfo(LAYER_USHER).fullPathHash == AnimatorHashes.USHERLAYER_USHER_DONE;
    }

    /// <summary>
    /// Text nodes show the id in the child TextMesh. Every other type parses the id as an integer
    /// for the SYMBOL parameter, so those ids must be digit strings such as "3". The object is also
    /// renamed to the id, and input code compares against that name.
    /// </summary>
    public void SetId(string id)
    {
        if (this._disctype == DiscNodeTypes.TEXT)
        {
            this._textMesh.text = id;
        }
        else
        {
            this._animator.SetInteger(AnimatorHashes.SYMBOL, System.Convert.ToInt32(id));
        }
        this.gameObject.name = id;
    }

    /// <summary>
    /// The type is stored before SetId runs, because SetId branches on it.
    /// </summary>
    public void Setup(DiscNodeTypes type, string id, bool isWanderer = false)
    {
        this._disctype = type;
        this._isWanderer = isWanderer;
        this.SetId(id);

        switch (this._disctype)
        {
            case DiscNodeTypes.TEXT:
                break;
            case DiscNodeTypes.SYMBOL:
                this.refSymbol.SetActive(true);
                this._animator.SetInteger(AnimatorHashes.SYMBOL, System.Convert.ToInt32(id));
                break;
            default:
                break;
        }

        // Buttons show both the drop shadow and the symbol; this runs after the switch, which has
        // no BUTTON case.
        if (this._disctype == DiscNodeTypes.BUTTON)
        {
            this.refDropShadow.SetActive(true);
            this.refSymbol.SetActive(true);
        }
    }

    /// <summary>
    /// HIGHLIGHT and HIGHLIGHT_LAST are kept mutually exclusive: each method clears the other bool
    /// before setting its own.
    /// </summary>
    public void Highlight()
    {
        this._animator.SetBool(AnimatorHashes.HIGHLIGHT_LAST, false);
        this._animator.SetBool(AnimatorHashes.HIGHLIGHT, true);
    }

    public void HighlightLast()
    {
        this._animator.SetBool(AnimatorHashes.HIGHLIGHT, false);
        this._animator.SetBool(AnimatorHashes.HIGHLIGHT_LAST, true);
    }

    public void HighlightError()
    {
        this._animator.SetTrigger(AnimatorHashes.HIGHLIGHT_ERROR);
    }

    public void OverlayDisabled()
    {
        this.refOverlay.SetActive(false);
    }

    public void OverlayEnabled()
    {
        this.refOverlay.SetActive(true);
    }

    public void SetupAsButton(string _id)
    {
        this.Setup(DiscNodeTypes.BUTTON, _id);
    }

    public void SetupAsSymbol(string _id)
    {
        this.Setup(DiscNodeTypes.SYMBOL, _id);
    }

    public void SetupAsText(string id)
    {
        this.Setup(DiscNodeTypes.TEXT, id);
    }

    public void SetOriginalPosition(Vector3 pos)
    {
        originalLocalPosition = pos;
    }

    /// <summary>
    /// Takes the current local position as the anchor and makes the Rigidbody non-kinematic so
    /// AddForce moves it. It also turns the collider off.
    /// </summary>
    public void SetupAsWanderer()
    {
        this._isWanderer = true;
        this.originalLocalPosition = this._transform.localPosition;
        this.GetComponent<Rigidbody>().isKinematic = false;
        this.GetComponent<Collider>().enabled = false;
    }

    public Vector3 GetOriginalLocalPosition()
    {
        return this.originalLocalPosition;
    }

    void Update()
    {
        // Wandering starts only after the usher layer is done, so a node does not drift during its
        // intro.
        if (this._isWanderer == true && this.IsUsherDone())
        {
            if (this._isWandererStarted == false)
            {
                // Gives a random heading in the XY plane: Vector3.right rotated by 0 to 359
                // degrees about the z axis, scaled to length 0.1.
                this.currentVelocity = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.back) * Vector3.right * SCALAR_VELOCITY;
                this._isWandererStarted = true;
            }

            // Example: with the anchor at the origin and the node at (0.3, 0, 0), the distance is
            // 0.3, which is above 0.25. The force then points back along (-1, 0, 0) with length
            // 0.1.
            if (Vector3.Distance(this.originalLocalPosition, this._transform.localPosition) > DiscNodeController.MAX_DISTANCE)
            {
                this.currentVelocity = Vector3.Normalize(this.originalLocalPosition - this._transform.localPosition) * SCALAR_VELOCITY;
            }
            else
            {
                // small chance of wander direction change
                if (UnityEngine.Random.value < SCALAR_VELOCITY)
                {
                    this.currentVelocity = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.back) * Vector3.right * SCALAR_VELOCITY;
                }
            }

            this.GetComponent<Rigidbody>().AddForce(this.currentVelocity);

            // Clamps speed to 0.1 while keeping direction, so forces added every frame cannot make
            // the node keep accelerating.
            if(this.GetComponent<Rigidbody>().velocity.magnitude > SCALAR_VELOCITY)
            {
                this.GetComponent<Rigidbody>().velocity = this.GetComponent<Rigidbody>().velocity.normalized * SCALAR_VELOCITY;
            }
        }
    }
}
