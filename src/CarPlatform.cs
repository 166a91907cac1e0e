/*
 * Shows a model and a sprite through two cameras and fits their image into a UI rect. Update spins
 * modelsTransform about world Y at a speed that decays to a floor. LateUpdate measures
 * screenTransform in screenCamera's viewport and rewrites both cameras' projection matrices so the
 * sprite's height and center match that rect, or turns the cameras off while the rect is inactive.
 * SetActiveModel swaps the shown model under modelsAnchor, and a reactive flag drives the lighting
 * overrides on modelsCamera's CameraLighting.
 */
using UnityEngine;
using UniRx;

public class CarPlatform : MonoBehaviour {
    public Camera spriteCamera;
    public SpriteRenderer sprite;
    public Camera modelsCamera;
    public Transform modelsTransform;
    public Transform modelsAnchor;
    public RectTransform screenTransform;
    public Camera screenCamera;
    public float minRotationSpeed;
    public float rotationSpeed;
    public float rotationDeceleration;
    public float camScale = 1f;
    public Animator speedUpAnimator;
    Rect mSpriteRect;
    Rect mScreenRect;

    /// <summary>
    /// Serialized reactive flag, so changes made through the property or the inspector reach the
    /// subscription made in Start.
    /// </summary>
    [SerializeField] BoolReactiveProperty m_OverwriteLighting = new BoolReactiveProperty(false);

    public bool overwriteLighting {
        get { return m_OverwriteLighting.Value; }
        set { m_OverwriteLighting.Value = value; }
    }

    public CameraLighting cameraLighting {
        get {
            if (modelsCamera == null)
                return null;
            return modelsCamera.GetComponent<CameraLighting>(); }
    }

    void Start() {
        var camLighting = modelsCamera.GetComponent<CameraLighting>();
        // The lighting component is looked up once, here; if modelsCamera has none, changes to the
        // flag are ignored. AddTo ties the subscription's lifetime to this component.
        m_OverwriteLighting.Subscribe(overwrite => {
            if (camLighting != null) {
                camLighting.overwriteAmbient = overwrite;
                camLighting.overwriteLight = overwrite;
            }
        }).AddTo(this);
    }

    GameObject mActiveModel;
    public GameObject activeModel {
        get { return mActiveModel; }
        set { SetActiveModel(value); }
    }

    public void SetActiveModel(GameObject model) {
        // Passing the current model again keeps it; any other value destroys the old model first,
        // and null only clears it.
        if (mActiveModel != null && mActiveModel != model) {
            Destroy(mActiveModel);
            mActiveModel = null;
        }
        if (model == null)
            return;
        // With worldPositionStays false the model takes the anchor's local frame and is then
        // snapped to its origin.
        model.transform.SetParent(modelsAnchor, false);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        // Every descendant gets the anchor's layer, not just the root; EnforceLayer repeats this
        // for the current model.
        var transforms = model.GetComponentsInChildren<Transform>();
        foreach (var trans in transforms) {
            trans.gameObject.layer = modelsAnchor.gameObject.layer;
        }
        mActiveModel = model;
    }

    public void EnforceLayer() {
        if (mActiveModel == null)
            return;
        var transforms = mActiveModel.GetComponentsInChildren<Transform>();
        foreach (var trans in transforms) {
            trans.gameObject.layer = modelsAnchor.gameObject.layer;
        }
    }


    Vector3[] corners = new Vector3[4];
    /// <summary>
    /// Returns the bounding box of the four world corners in viewport units, which can fall outside
    /// 0 to 1 when part of the rect is off camera. The corners array is reused between calls.
    /// </summary>
    public Rect RectTransformToScreenSpace(RectTransform transform) {
        transform.GetWorldCorners(corners);
        float minX = float.PositiveInfinity;
        float maxX = float.NegativeInfinity;
        float minY = float.PositiveInfinity;
        float maxY = float.NegativeInfinity;

        for (int j = 0; j < corners.Length; j++) {
            Vector3 corner = screenCamera.WorldToViewportPoint(corners[j]);
            if (corner.x < minX)
                minX = corner.x;
            if (corner.x > maxX)
                maxX = corner.x;
            if (corner.y < minY)
                minY = corner.y;
            if (corner.y > maxY)
                maxY = corner.y;
        }

        Rect result = new Rect(minX, minY, maxX - minX, maxY - minY);
        return result;
    }

    /// <summary>
    /// Applies the camera's viewport rect: with rect x 0.5 and width 0.5, a viewport x of 0.5
    /// becomes 0.75.
    /// </summary>
    public static Vector2 WorldToUnscaledViewportPoint(Vector3 position, Camera camera) {
        var rect = camera.rect;
        var viewPoint = camera.WorldToViewportPoint(position);
        return new Vector2(viewPoint.x * rect.width + rect.x, viewPoint.y * rect.height + rect.y);
    }
    public static Vector2 WorldToViewportPoint(Vector3 position, Camera camera) {
        var viewPoint = camera.WorldToViewportPoint(position);
        return new Vector2(viewPoint.x, viewPoint.y);
    }

    void Update() {
        // Example: speed 200, deceleration 50, minimum 30 gives 100 after two seconds and stays at
        // 30 from about 3.4 seconds on.
        rotationSpeed -= rotationDeceleration * Time.deltaTime;
        if (rotationSpeed < minRotationSpeed)
            rotationSpeed = minRotationSpeed;
        modelsTransform.Rotate(new Vector3(0, rotationSpeed*Time.deltaTime, 0), Space.World);
    }

    void LateUpdate() {
        if (screenTransform == null || screenCamera == null)
            return;
        var screenRect = RectTransformToScreenSpace(screenTransform);
        // this screen space rect might be larger than the screen we have
        // just because part of it is outside the screen space (off camera view)
        mScreenRect = screenRect;
        if (screenTransform.gameObject.activeInHierarchy) {
            spriteCamera.gameObject.SetActive(true);
            modelsCamera.gameObject.SetActive(true);
            // Resetting first keeps the offset below from compounding frame after frame.
            spriteCamera.ResetProjectionMatrix();
            modelsCamera.ResetProjectionMatrix();
            // get the sprite rext
            var spriteMinInViewport = WorldToViewportPoint(sprite.transform.position + sprite.sprite.bounds.min, spriteCamera);
            var spriteMaxInViewport = WorldToViewportPoint(sprite.transform.position + sprite.sprite.bounds.max, spriteCamera);
            mSpriteRect = new Rect(spriteMinInViewport.x, spriteMinInViewport.y, spriteMaxInViewport.x - spriteMinInViewport.x, spriteMaxInViewport.y - spriteMinInViewport.y);
            // Example: rect height 0.4, sprite height 0.2 and camScale 1 give a scale of 2.
            var scale = mScreenRect.height / mSpriteRect.height * camScale;
            // to fit it in screen space we need to translate the
            // sprite into the camera space
            var spriteCenterInCamera = spriteCamera.transform.InverseTransformPoint(sprite.transform.position);
            // then get the projection offset to start from 0,0
            var positionProjected = spriteCamera.projectionMatrix.MultiplyPoint(spriteCenterInCamera);
            // Only x and y are shifted, so depth is left unchanged.
            positionProjected.z = 0f;
            // Moves the sprite center to the clip-space origin, then scales around it.
            var offsetMatrix = Matrix4x4.Scale(new Vector3(scale, scale, 1)) * Matrix4x4.TRS(-positionProjected, Quaternion.identity, Vector3.one);

            // Maps the rect center from viewport (0 to 1) to clip space (-1 to 1): center (0.75,
            // 0.5) gives offset (0.5, 0).
            var viewportOffset = (mScreenRect.center - new Vector2(0.5f, 0.5f)) * 2;
            offsetMatrix = Matrix4x4.TRS(new Vector3(viewportOffset.x, viewportOffset.y, 0), Quaternion.identity, Vector3.one) * offsetMatrix;
            // The same matrix on both cameras keeps the model lined up with the sprite.
            spriteCamera.projectionMatrix = offsetMatrix * spriteCamera.projectionMatrix;
            modelsCamera.projectionMatrix = offsetMatrix * modelsCamera.projectionMatrix;
        } else {
            spriteCamera.gameObject.SetActive(false);
            modelsCamera.gameObject.SetActive(false);
        }
    }

    public void SpeedUp() {
        // Any effect of this depends on the animator's state machine.
        speedUpAnimator.SetTrigger("SpeedUp");
    }
}
