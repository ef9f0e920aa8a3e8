/*
 * Drives the camera in Globals._camera each frame: a mouse drag orbits it, W/A/S/D/Q/Z move it
 * along its own axes, and the scroll wheel moves it forward or back. Pressing the left button
 * orbits about the camera's own position, and the right button orbits about this object. Rotation
 * state is set on the press frame and cleared once neither button is held.
 */
using Diva;
using UnityEngine;

public class KeyboardMouseNavigation : MonoBehaviour
{
    public float RotationSpeed = 2f;

    public float PanSpeed = 1f;
    public float ZoomSpeed = 0.5f;

    bool IsRotating = false;
    bool IsScaling = false;

    // This keeps track of the change in mouse position that was stored when selecting the rotation or pan/translation feature.

    Vector3 RotationAxisX;

    Vector3 RotationAxisY;

    Vector3 MouseOrigin;

    Vector3 AngleDelta;

    /// <summary>
    /// Set on each button press; when both buttons go down on the same frame the left-button check
    /// runs last, so the camera is used.
    /// </summary>
    GameObject RotationCentre;
    
    bool IsMovingLeft = false;
    bool IsMovingRight = false;
    bool IsMovingUp = false;
    bool IsMovingDown = false;
    bool IsMovingForward = false;
    bool IsMovingBackward = false;

    Vector3 TranslationAxis;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            IsRotating = true;

            if (Input.GetMouseButtonDown(1)) {
                RotationCentre = this.gameObject;
            }

            if (Input.GetMouseButtonDown(0)) {
                RotationCentre = Globals._camera.gameObject;
            }

            MouseOrigin = Input.mousePosition;
        }

        // Rotation

        if (IsRotating) {

            RotationAxisX = Globals._camera.transform.up;
            RotationAxisY = Globals._camera.transform.right;

            // The offset is measured from the press position, not from the last frame, so holding
            // the mouse still away from it keeps turning: 100 px right on a 1000 px wide screen
            // with RotationSpeed 2 gives 0.2, negated to -0.2 degrees per frame.
            AngleDelta = (Input.mousePosition - MouseOrigin)/Screen.width;
            AngleDelta *= RotationSpeed;

            AngleDelta.x *= -1;

            Globals._camera.transform.RotateAround(RotationCentre.transform.position,RotationAxisX, AngleDelta.x);

            Globals._camera.transform.RotateAround(RotationCentre.transform.position,RotationAxisY, AngleDelta.y);

            // Checked after rotating, so the frame on which the buttons are released still applies
            // one last rotation.
            if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1)) IsRotating = false;     
        }
        
        // Translation

        if (Input.GetKey(KeyCode.A)) {
            // Translate defaults to local space, and Time.deltaTime makes PanSpeed a distance per
            // second.
            Globals._camera.transform.Translate((new Vector3(-PanSpeed * Time.deltaTime,0,0)));
        }
        if (Input.GetKey(KeyCode.D))  {
            Globals._camera.transform.Translate((new Vector3(PanSpeed * Time.deltaTime,0,0)));
        }
        if (Input.GetKey(KeyCode.W)) {
            Globals._camera.transform.Translate((new Vector3(0,0,PanSpeed * Time.deltaTime)));
        }
        if (Input.GetKey(KeyCode.S)) {
            Globals._camera.transform.Translate((new Vector3(0,0,-PanSpeed*Time.deltaTime)));
        }
        if (Input.GetKey(KeyCode.Q)) {
            Globals._camera.transform.Translate((new Vector3(0,PanSpeed * Time.deltaTime,0)));
        }

        if (Input.GetKey(KeyCode.Z)) {
            Globals._camera.transform.Translate((new Vector3(0,-PanSpeed * Time.deltaTime,0)));
        }

        // Scale

        float scroll_value = Input.GetAxis("Mouse ScrollWheel");

        IsScaling = scroll_value != 0;

        if(IsScaling) {
            Globals._camera.transform.Translate((new Vector3(0,0,10 * scroll_value * PanSpeed * Time.deltaTime)));
        }
    }
}
