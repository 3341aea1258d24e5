/*
 * Turns a left click on this GameObject's own collider into an OnClick message. While
 * xActionObject.ActiveInput is set, a ray through the cursor is cast against the camera's culling
 * mask, and a nearest hit on this object sends OnClick.
 */
using UnityEngine;

namespace AlsaVik
{
    [System.Serializable]
    public class xActionTrigger : xMonoBehaviour
    {
        public Camera Camera;

        public void Start()
        {
            if (Camera == null)
            {
                // Without an assigned camera, the scene's main camera is used.
                Camera = Camera.main;
            }
        }

        public void Update()
        {
            if (xActionObject.ActiveInput == false)
            {
            }
            else if (Input.GetMouseButtonDown(0))
            {
                Ray        Ray = Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit Hit;

                if (Physics.Raycast(Ray, out Hit, Mathf.Infinity, Camera.cullingMask))
                {
                    if (Hit.collider.gameObject == this.gameObject)
                    {
                        SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
