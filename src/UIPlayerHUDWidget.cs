/*
 * Keeps a floating badge over one character, showing its Force tinted with its paint colour. While
 * the character's name anchor is inside the camera view, the badge eases toward that point on the
 * canvas; otherwise an arrow is pinned to a border around the canvas centre, pointing toward the
 * character as seen from the user's facing. Init supplies the character, Start caches components,
 * badge sizes and the play state, and Update does nothing until Player is set. OutViewUpdate works
 * through scratch fields that carry nothing between frames.
 */
using Base;
using DG.Tweening;
using static Game;
using static GameRule;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHUDWidget : MonoBehaviour
{
    public enum ImgShowType
    {
        Ellipse ,//椭圆型
        Rectangle//矩形类型
    }

    public Character Player;
    public Vector3 PositionOffset = new Vector3(0, 5.5f, 0);

    public GameObject GoInView;
    public Text TxInViewName;
    public Image IgInViewCount;
    RectTransform _tfInViewIgCount;

    /// <summary>
    /// Badge widths by the digit count of Force: 1 digit uses 120, 2 use 150, 3 use 180, and 4 or
    /// more use 210.
    /// </summary>
    int IgCountWidth1 = 120;
    int IgCountWidth2 = 150;
    int IgCountWidth3 = 180;
    int IgCountWidth4 = 210;

    int IgArrowY1 = -50;
    int IgArrowY2 = -65;
    int IgArrowY3 = -80;
    int IgArrowY4 = -95;

    public Text TxInViewCount;
    public Image IgInViewArrow;
    RectTransform _tfInViewIgArrow;

    public GameObject GoOutView;
    public Image IgOutViewCount;
    public Text TxOutViewCount;
    public Image IgOutViewArrow;
    public RectTransform TfOutViewPivot;

    Transform _transform;
    RectTransform _rectTransform;

    Vector2 _tfIgCountWidth1;
    Vector2 _tfIgCountWidth2;
    Vector2 _tfIgCountWidth3;
    Vector2 _tfIgCountWidth4;

    PlayState playState;

    Vector2 _pos = Vector2.zero;

    Vector3 _newViewVec = Vector3.zero;
    private Vector3 _screenPos3D = Vector3.zero;
    Vector3 _screenAngle = Vector3.zero;

    public void Init(Player player)
    {
        Player = player.Character;
        TxInViewName.text = player.Nickname;
    }

    void Start()
    {
        _transform = transform;
        _rectTransform = transform.GetComponent<RectTransform>();

        _tfInViewIgCount = IgInViewCount.GetComponent<RectTransform>();
        _tfInViewIgArrow = IgInViewArrow.GetComponent<RectTransform>();

        _tfIgCountWidth1 = new Vector2(IgCountWidth1, _tfInViewIgCount.sizeDelta.y);
        _tfIgCountWidth2 = new Vector2(IgCountWidth2, _tfInViewIgCount.sizeDelta.y);
        _tfIgCountWidth3 = new Vector2(IgCountWidth3, _tfInViewIgCount.sizeDelta.y);
        _tfIgCountWidth4 = new Vector2(IgCountWidth4, _tfInViewIgCount.sizeDelta.y);

        playState = (PlayState)Game.App.GetState(PlayState.ID);
    }

    void Update()
    {
        if (Player == null) return;

        TxInViewCount.text = Player.Force + string.Empty;
        IgInViewCount.color = Player.Setting.PaintColor;

        TxOutViewCount.text = Player.Force + string.Empty;
        IgOutViewCount.color = Player.Setting.PaintColor;

        IgInViewArrow.color = Player.Setting.PaintColor;
        IgOutViewArrow.color = Player.Setting.PaintColor;

        if (Player.Force < 10)
        {
            _tfInViewIgCount.sizeDelta = _tfIgCountWidth1;
        }
        else if (Player.Force >= 10 && Player.Force < 100)
        {
            _tfInViewIgCount.sizeDelta = _tfIgCountWidth2;
        }
        else if (Player.Force >= 100 && Player.Force < 1000)
        {
            _tfInViewIgCount.sizeDelta = _tfIgCountWidth3;
        }
        else if (Player.Force >= 1000)
        {
            _tfInViewIgCount.sizeDelta = _tfIgCountWidth4;
        }

        // Viewport coordinates run from 0 to 1 across the camera view, and the strict bounds count
        // a point on the exact edge as out of view.
        var viewPortPos = playState.PlayerCamera.CpMainCamera.WorldToViewportPoint(Player.DP_Name.position); //屏幕范围算法
        var screenPos = (Vector2)playState.PlayerCamera.CpMainCamera.WorldToScreenPoint(Player.DP_Name.position);
        if (viewPortPos.x < 1f && viewPortPos.x > 0f && viewPortPos.y < 1f && viewPortPos.y > 0f)
        {
            GoInView.SetActive(true);
            GoOutView.SetActive(false);

            // The position is offset from the screen centre and scaled to canvas units: x 1440 on
            // a 1920-wide screen with a 1080-wide canvas gives (1440 - 960) / 1920 * 1080 = 270.
            _pos.x = (screenPos.x - 0.5f * Screen.width) / Screen.width * Game.App.TfCanvas.sizeDelta.x;
            _pos.y = (screenPos.y - 0.5f * Screen.height) / Screen.height * Game.App.TfCanvas.sizeDelta.y;
            // Lerping by 2 * deltaTime closes about 3% of the remaining gap per frame at 60 fps,
            // so the badge trails the character instead of snapping to it.
            _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, _pos, 2 * Time.deltaTime);
        }

        else
        {
            GoInView.SetActive(false);
            GoOutView.SetActive(true);

            OutViewUpdate();
        }
    }


    void OutViewUpdate()
    {
        var directionImg = TfOutViewPivot;
        // Only the horizontal bearing from the user counts. If both stand at one spot, the zeroed
        // vector gives a dot of 0 and an angle of 90.
        var directionVec = Player.ThisTransform.position - playState.CpUser.ThisTransform.position;
        directionVec.y = 0;
        directionVec = directionVec.normalized;
        direction = Vector3.Dot(directionVec, -playState.CpUser.ThisTransform.forward);
        Vector3 mult = Vector3.Cross(directionVec, -playState.CpUser.ThisTransform.forward);
        // Clamping keeps rounding error outside -1..1 from turning Mathf.Acos into NaN.
        if (direction > 1)
        {
            direction = 1;
        }
        if (direction < -1)
        {
            direction = -1;
        }
        // The angle now runs from 0 to 180 degrees off the user's backward axis. The sign of the
        // cross product's y both rotates the pivot and mirrors x below, so the arrow and the
        // position agree on the side.
        direction = Mathf.Acos(direction) * Mathf.Rad2Deg;
        tempV3.x = 0;
        tempV3.y = 0;
        tempV3.z = direction * (mult.y > 0 ? 1 : -1);
        directionImg.localRotation = Quaternion.Euler(tempV3);

        if (direction == 0)
        {
            result.x = 0;
            result.y = halfHeight;
            result.z = 0;
        }
        else if (direction == 180)
        {
            result.x = 0;
            result.y = -halfHeight;
            result.z = 0;
        }
        else
        {
            direction_new = 90 - direction;
            float tan = Mathf.Tan(Mathf.Deg2Rad * direction_new);
            if (tan == 0)
                tan = 0.001f;//防止除数为0，以及保证正负切换的灵敏度

            switch (show_type)
            {
                case ImgShowType.Ellipse:
                    // This intersects the line y = tan * x with the ellipse x*x/(a*a) + y*y/(b*b)
                    // = 1, where a is halfWidth and b is halfHeight, so x is non-negative until
                    // the mirror.
                    result.x = (halfWidth * halfHeight * Mathf.Sqrt(1 / (halfHeight * halfHeight + halfWidth * halfWidth * tan * tan)));
                    result.y = (tan * result.x);
                    result.z = 0;
                    if ((mult.y > 0))
                        result.x *= -1;
                    break;
                case ImgShowType.Rectangle:
                    // The top edge is tried first. On a 1080 by 1920 canvas (halfWidth 432,
                    // halfHeight 672), direction 30 gives tan 1.732 and x 388, which is inside the
                    // width, so the point is (388, 672). Direction 150 gives x -388 and flips to
                    // (388, -672).
                    result.x = halfHeight / tan;
                    if (result.x > -halfWidth && result.x < halfWidth)
                    {
                        result.y = halfHeight;
                        if (direction > 90)
                        {
                            result.y = -halfHeight;
                            result.x *= -1;
                        }
                    }
                    else
                    {
                        // Here the line meets a side instead: direction 80 gives tan 0.176, y 76
                        // and x back at 432, while direction 100 gives y -76 and x 432.
                        result.y = halfWidth * tan;
                        if (result.y > -halfHeight && result.y < halfHeight)
                        {
                            result.x = result.y / tan;
                        }
                    }
                    if ((mult.y > 0))
                        result.x *= -1;
                    break;
                default:
                    break;
            }
        }
        _transform.localPosition = result;
    }

    /// <summary>
    /// Returns the signed angle in degrees from v1 to v2 about axis n, in the range -180..180;
    /// forward to right about up gives 90.
    /// </summary>
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v1, v2)),
            Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }

    private float GetAngle(Vector3 from, Vector3 to)
    {
        Vector3 cross = Vector3.Cross(from, to);
        var acr = Vector3.Angle(from, to);

        float m = Mathf.Sign(Vector3.Dot(cross.normalized, Vector3.Cross(from.normalized, to.normalized)));
        float angle = acr * m;

        // Since to × from reverses cross, the sign is -1 whenever the vectors are not parallel.
        // For parallel vectors cross is zero and Mathf.Sign(0) returns 1, so 0 and 180 come back
        // positive.
        m = Mathf.Sign(Vector3.Dot(cross.normalized, Vector3.Cross(to.normalized, from.normalized)));
        angle = acr * m;

        return angle;
    }

    private Vector3 _tempA = Vector3.zero;
    private Vector3 _tempB = Vector3.zero;
    private float GetAngle(Vector2 from, Vector2 to)
    {
        _tempA.x = from.x;
        _tempA.y = from.y;
        _tempA.z = 0;

        _tempB.x = to.x;
        _tempB.y = to.y;
        _tempB.z = 0;

        return GetAngle(_tempA, _tempB);
    }

    private float direction;
    private float direction_new;
    private Vector3 tempV3 = Vector3.zero;
    private Vector3 result = Vector3.zero;
    // in the canvas's units, as the in-view position, and of the canvas as it is now
    float halfWidth { get { return Game.App.TfCanvas.sizeDelta.x * 0.4f; } }
    /// <summary>
    /// With halfWidth, this makes the out-of-view border 80% of the canvas width by 70% of its
    /// height.
    /// </summary>
    float halfHeight { get { return Game.App.TfCanvas.sizeDelta.y * 0.35f; } }

    /// <summary>
    /// The field is fixed to Rectangle, so the ellipse branch runs only if it is changed.
    /// </summary>
    ImgShowType show_type=ImgShowType.Rectangle; 
}
