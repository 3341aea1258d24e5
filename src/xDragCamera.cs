/*
 * Pans a camera by mouse or touch drag over the ground. On press it records the pointer, this
 * transform's position and DragCamera's offset from the ground point at screen centre. While the
 * button is held it moves this transform opposite to the drag and places DragCamera at the new
 * centre ground point plus that offset. Presses over GUI colliders are ignored.
 */
using UnityEngine;

namespace AlsaVik
{	
	public class xDragCamera : xMonoBehaviour
	{
		public Camera	DragCamera;
		public Camera	GUICamera;
		public LayerMask GroundLayerMask;
		
		Vector3 StartDragPos 		= Vector3.zero;
		Vector3 CurrentDragPos 		= Vector3.zero;
		Vector3 CameraPos 			= Vector3.zero;
		Vector3 StartDragDistance 	= Vector3.zero;
				
		public Vector3	ViewCenter{get;set;}
		public Vector3	CameraTargetPos{get;set;}
		
			
		void Start()
		{
			if(DragCamera == null)
			{
				DragCamera 		= Camera.main;
			}
			
			if(GUICamera == null)
			{
				GUICamera 		= Camera.main;
			}
			
			CameraTargetPos = Vector3.zero;				
			ViewCenter	  	= new Vector3(Screen.width*.5f, Screen.height*.5f, 0);
		}
		
		void Update()
		{
			if(HitTestGUI()){ return; }			
				
			if(Input.GetMouseButtonDown(0))
			{
				StartDragPos 		  = Input.mousePosition;
				CameraPos 	   		  = transform.position;
				
				RaycastHit hit;				
				// If this ray misses the ground, StartDragDistance keeps its value from an earlier
				// press.
				if(Physics.Raycast(DragCamera.ScreenPointToRay(ViewCenter), out hit, Mathf.Infinity, GroundLayerMask))
				{
					CameraTargetPos   =	hit.point;
					
					StartDragDistance = DragCamera.transform.position - hit.point;
				}								
			}						
			
			if(Input.GetMouseButton(0))
			{
				CurrentDragPos 		  = Input.mousePosition;
				
				OnDrag();
			}
		}
			
		void OnDrag()
		{
			//드래그 방향의 이동거리 계산
			
			CurrentDragPos.z = StartDragPos.z = CameraPos.y;
			// The transform's height at press time serves as the depth for both screen points, so
			// their world difference is the drag across a plane that far from the camera.
			Vector3 Drag = DragCamera.ScreenToWorldPoint(CurrentDragPos) - DragCamera.ScreenToWorldPoint(StartDragPos);
			// Negated so the view follows the pointer, as if the ground were being pulled.
			Drag *= -1;
			
			//카메라의 위치를 다시 계산
			Vector3 DragTargetPos = CameraPos + Drag;					
			transform.position 	  = DragTargetPos;	
			
			RaycastHit hit;				
			if(Physics.Raycast(DragCamera.ScreenPointToRay(ViewCenter), out hit, Mathf.Infinity, GroundLayerMask))
			{
				CameraTargetPos   							= hit.point;
			
				DragCamera.transform.position = CameraTargetPos + StartDragDistance;								
			}								
		}
		
		protected virtual bool HitTestGUI()
		{
			RaycastHit hit;				
			// Any collider on the GUI camera's culling layers under the pointer counts as a GUI
			// hit, except the ground, which the main camera standing in for it also sees.
			if(GUICamera != null && Physics.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, GUICamera.cullingMask & ~GroundLayerMask))
			{
				return true;							
			}
			return false;
			
		}
		
	}
}
