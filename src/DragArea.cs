using UnityEngine;

public class DragArea : MonoBehaviour 
{
	public FollowTarget follower;
	public float moveForce = 1f;
	public bool usePhysics = true;	//SW-1017, SW-1094 - Changed effect of physics on drag since games are now designed for touch input

	public UnityEngine.Camera menuCamera;	//SW-1017 - Added menu camera so what happens on touch works with menu and menu panels (which are at weird cam levels)

	private UnityEngine.Transform	objectParent;
	
	private float moveLimit;
	private float origPos;
	
	private Ray ray;
	private RaycastHit hit;
	private bool didHitLastFrame;
	private Vector3 lastHitPos;
	private Vector3 lastMoveDelta;

	void Start ()
	{
		if (!objectParent) 
		{
			objectParent = new GameObject("objectParent").transform;
		}

		// Camera
		if (menuCamera == null)
		{
			menuCamera = UnityEngine.Camera.main;
		}

		// Physics
		if (!objectParent.GetComponent<Rigidbody>())
		{
			objectParent.gameObject.AddComponent<Rigidbody>();
		}
		objectParent.GetComponent<Rigidbody>().useGravity = false;
		objectParent.GetComponent<Rigidbody>().isKinematic = !(usePhysics);

		// Parenting
		objectParent.parent = transform;
		
		// Initialize
		this.origPos = transform.localPosition.y;

		Init(10f, 4f);

		if (usePhysics == true)		//SW-1094 - Changed effect of physics on drag since games are now designed for touch input
		{
			objectParent.GetComponent<Rigidbody>().drag = 8f;
			objectParent.GetComponent<Rigidbody>().useGravity = false;
		}

		follower.target = objectParent;
	}

	public void Init (float areaSize, float moveLimit)
	{
		transform.localPosition = new Vector3(transform.localPosition.x,
		                                      this.origPos - (areaSize - transform.localScale.y) * 0.5f,
		                                      transform.localPosition.z);
		transform.localScale = new Vector3(transform.localScale.x, areaSize, transform.localScale.z);
		objectParent.localPosition = -Vector3.up * transform.localScale.y * 0.5f + Vector3.forward * transform.localPosition.z;
		objectParent.rotation = this.transform.rotation;

		this.origPos = this.transform.localPosition.y;
		this.moveLimit = moveLimit;

		this.follower.offset.y = 0.5f * moveLimit + 2f;
		this.follower.offset.z = -0.55f;
		this.follower.target = this.objectParent;
	}

	void FixedUpdate()
	{
		Vector3 objectPos = objectParent.localPosition;

		//BEGIN -	DragController Code

		if(Input.GetMouseButton(0))
		{
			ray = this.menuCamera.ScreenPointToRay(Input.mousePosition);	//SW-1017 - Added menu camera so what happens on touch works with menu and menu panels (which are at weird cam levels)
			
			if(this.GetComponent<Collider>().Raycast(ray, out hit, 30.0f))
			{
					if(usePhysics)
					{
						objectParent.GetComponent<Rigidbody>().velocity = Vector3.zero;
					}
					
					if(didHitLastFrame)
					{
						lastMoveDelta = hit.point - transform.position - lastHitPos;
						
						objectPos.y += lastMoveDelta.y;
					}
					else
					{
						lastMoveDelta = Vector3.zero;
					}
					
					lastHitPos = hit.point - transform.position;
					didHitLastFrame = true;
			}
			else
			{
				didHitLastFrame = false;
			}
		}
		else
		{	
			if(didHitLastFrame && usePhysics)
			{
				objectParent.GetComponent<Rigidbody>().AddForce(lastMoveDelta * moveForce, ForceMode.VelocityChange);
			}
			
			didHitLastFrame = false;
		}
		//END -	DragController Code


		if(objectPos.y < origPos)
		{
			objectPos.y = origPos;
		}
		else if(objectPos.y > origPos + moveLimit)
		{
			objectPos.y = origPos + moveLimit;
		}

		this.objectParent.localPosition = objectPos;
	}

    void LateUpdate()	//SW-1017, SW-1094 - Changed effect of physics on drag since games are now designed for touch input
    {
		if (usePhysics == true)
		{
        	objectParent.transform.localPosition = new Vector3(0, objectParent.transform.localPosition.y, transform.localPosition.z);		//SW-1094 - Changed effect of physics on drag since games are now designed for touch input
       		objectParent.transform.localEulerAngles = new Vector3(0, objectParent.transform.localEulerAngles.y, 0);					//SW-1017 - Fixes rotating character issue caused by rigidbody component; want to only do this when physics are attached/enabled
		}
    }
}
