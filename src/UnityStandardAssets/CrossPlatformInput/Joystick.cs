/*
 * An on-screen stick that turns pointer input into virtual axes registered with
 * CrossPlatformInputManager and, optionally, into a direction for CameraFollow. The knob's
 * transform position is compared directly with pointer screen coordinates, so the code expects
 * world units to equal screen pixels. Awake sets the travel radius from the screen width, Start
 * sizes the background, and OnEnable and OnDisable register and remove the axes. Every knob move
 * goes through UpdateVirtualAxes, which stores the normalized offset in delta for JoyPosition and
 * the camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Vector3 JoyPosition
        {
            // Maps the screen offset onto the ground plane: right becomes +x and up becomes +z,
            // each within about -1 to 1 inside the radius.
            get { return new Vector3(-delta.x, 0, delta.y); }
        }

        public string horizontalAxisName = "Horizontal";			// The name given to the horizontal axis for the cross platform input
        public string verticalAxisName = "Vertical";				// The name given to the vertical axis for the cross platform input

        public bool moveCamera;
        public RectTransform backgroundTransform;

        public enum AxisOption
        {
            // Options for which axes to use
            Both, // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        public Joystick.AxisOption axesToUse = Joystick.AxisOption.Both;							// The options for the axes that the still will use

        Transform myTransform;                                      //Player Transform
        bool touchSupported = false;                                //Touch by Touch Canvas or Mouse Positions
        Vector3 m_StartPos;                                         //Start Position of Joystick

        Vector3 newPos;
        bool m_UseX;                                                //Toggle for using the x axis
        bool m_UseY;                                                //Toggle for using the Y axis
        CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;					// Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;						// Reference to the joystick in the cross platform input

        Vector3 fingerPosition;
        float dist = 0;
        float distTest;
        float joystickMoveRadius;

        Vector3 dirVector;

        int deltaInt;
        Vector3 delta;

        Touch[] taps;

        CameraFollow cameraFollow;

        void Awake()
        {
            myTransform = GetComponent<Transform>();
            m_StartPos = myTransform.position;
            // A screen 1700 pixels wide gives a radius of 100 pixels.
            joystickMoveRadius = Screen.width / 17f;

            if (moveCamera)
            {
                Camera _camera = ObjectFinder.GetCamera();
                if (_camera != null)
                {
                    cameraFollow = _camera.GetComponent<CameraFollow>();
                }
                // cameraFollow stays null when there is no camera or the camera lacks
                // CameraFollow, and moveCamera is cleared to match.
                if (cameraFollow == null)
                {
                    moveCamera = false;
                }
            }
        }

        void OnEnable()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                touchSupported = true;
            }

            if (cameraFollow != null)
            {
                // Cleared so the camera starts without a leftover direction from the stick.
                cameraFollow.joystickPosition = Vector3.zero;
            }

            CreateVirtualAxes();
        }

        void Start()
        {
            m_StartPos = myTransform.position;

            float parentRectSize = myTransform.parent.GetComponent<RectTransform>().rect.width;
            // Makes the background a square a 4.6th of the parent's width, so a 920-unit parent
            // gives 200 by 200. The knob's own rect is then set to the same size.
            backgroundTransform.sizeDelta = new Vector2(parentRectSize / 4.6f, parentRectSize / 4.6f);

            GetComponent<RectTransform>().sizeDelta = backgroundTransform.sizeDelta;
        }


        void UpdateVirtualAxes(Vector3 value)
        {
            // Example with radius 100: the knob at rest plus (50, -100) gives m_StartPos - value =
            // (-50, 100), flipped to (-50, -100) and divided to (-0.5, -1). The horizontal axis
            // then gets 0.5 and the vertical -1.
            delta = m_StartPos - value;
            delta.y = -delta.y;
            delta /= joystickMoveRadius;
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Update(-delta.x);
            }

            if (m_UseY)
            {
                m_VerticalVirtualAxis.Update(delta.y);
            }
        }

        void CreateVirtualAxes()
        {
            // set axes to use
            m_UseX = (axesToUse == Joystick.AxisOption.Both ||
                            axesToUse == Joystick.AxisOption.OnlyHorizontal);
            m_UseY = (axesToUse == Joystick.AxisOption.Both ||
                            axesToUse == Joystick.AxisOption.OnlyVertical);

            // create new axes based on axes to use
            if (m_UseX)
            {
                // An axis already registered under the same name, by this or another stick, is
                // removed first so the new one can be registered.
                if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
                {
                    CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
                }
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
            }
            if (m_UseY)
            {
                if (CrossPlatformInputManager.AxisExists(verticalAxisName))
                {
                    CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
                }
                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
            }
        }


        public void OnDrag(PointerEventData data)
        {
            newPos = Vector3.zero;

            if (m_UseX)
            {
                // Per-axis offsets are truncated to whole pixels and clamped to the radius, and an
                // unused axis stays 0.
                deltaInt = (int)(data.position.x - m_StartPos.x);
                deltaInt = (int)Mathf.Clamp(deltaInt, -joystickMoveRadius, joystickMoveRadius);
                newPos.x = deltaInt;
            }

            if (m_UseY)
            {
                deltaInt = (int)(data.position.y - m_StartPos.y);
                deltaInt = (int)Mathf.Clamp(deltaInt, -joystickMoveRadius, joystickMoveRadius); 
                newPos.y = deltaInt; ;
            }

            fingerPosition = new Vector3(data.position.x, data.position.y, 0);
            dist = Vector3.Distance(m_StartPos, fingerPosition);

            // Beyond the radius, the knob sits on the circle in the direction of the full finger
            // offset. Example: radius 100 and a finger at rest plus (300, 400) give distance 500,
            // direction (0.6, 0.8) and the knob at rest plus (60, 80).
            if (dist > joystickMoveRadius)
            {
                dirVector = fingerPosition - m_StartPos;
                dirVector.Normalize();
                newPos = dirVector * joystickMoveRadius + m_StartPos;
            }
            else
            {
                newPos = m_StartPos + newPos;
            }

            myTransform.position = new Vector3(newPos.x, newPos.y, newPos.z);
            UpdateVirtualAxes(myTransform.position);
            if (cameraFollow != null)
            {
                // Same mapping as JoyPosition, written to the camera on every drag.
                cameraFollow.joystickPosition = new Vector3(-delta.x, 0, delta.y);
            }
        }


        bool InRistrictedArea(Vector3 tapPos)
        {
            // True only strictly inside the radius, so a tap exactly on the circle counts as
            // outside.
            distTest = Vector3.Distance(m_StartPos, tapPos);
            if(distTest < joystickMoveRadius)
            {
                return true;
            }
            return false;
        }

        public void OnPointerDown(PointerEventData data)
        {
            if (touchSupported)
            {
				// On phones, the last entry of Input.touches is taken as the touch that pressed
				// the stick, and it moves the knob only if it lands inside the radius.
				taps = Input.touches;

                if(taps.Length > 0)
                {
					Touch last = taps[taps.Length - 1];

                    if (InRistrictedArea(new Vector3(last.position.x, last.position.y, 0) ))
                    {                      
						
						if (last.phase == TouchPhase.Began ||
						    last.phase == TouchPhase.Moved)
						{
							Vector3 _3dPosition = new Vector3 (last.position.x - m_StartPos.x, last.position.y - m_StartPos.y);
							// Inside the radius, ClampMagnitude leaves the offset unchanged, so
							// the knob jumps to the touch point and the axes update before any
							// drag.
							myTransform.position = Vector3.ClampMagnitude (_3dPosition, joystickMoveRadius) + m_StartPos;
							UpdateVirtualAxes(myTransform.position);
						}
						
						if (last.phase == TouchPhase.Ended)
						{
							myTransform.position = m_StartPos;
							UpdateVirtualAxes(m_StartPos);
						}
                    }
                }
            }
            else
            {
                // Without touch, mouse button 0 pressed this frame inside the radius moves the
                // knob, and a release this frame returns it to rest.
                if (Input.GetMouseButtonDown(0))
                {
                    Vector2 pos = Input.mousePosition;
                    if (InRistrictedArea(pos))
                    {
						Vector3 _3dPosition = new Vector3 (pos.x - m_StartPos.x, pos.y - m_StartPos.y);
						myTransform.position = Vector3.ClampMagnitude (_3dPosition, joystickMoveRadius) + m_StartPos;
						UpdateVirtualAxes(myTransform.position);
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    myTransform.position = m_StartPos;
                    UpdateVirtualAxes(m_StartPos);
                }
            }
        }

        
        public void OnPointerUp(PointerEventData data)
        {
            // Passing the rest position makes delta zero, so both axes and the camera direction
            // read 0 after release.
            myTransform.position = m_StartPos;
            UpdateVirtualAxes(m_StartPos);

            if(cameraFollow != null)
            {
                cameraFollow.joystickPosition = Vector3.zero;
            }
        }


        void OnDisable()
        {
            // remove the joysticks from the cross platform input
            if (m_UseX)
            {
                // Pairs with CreateVirtualAxes in OnEnable, so each enable registers fresh axes.
                m_HorizontalVirtualAxis.Remove();
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis.Remove();
            }

            if (cameraFollow != null)
            {
                cameraFollow.joystickPosition = Vector3.zero;
            }
        }
    }
}
