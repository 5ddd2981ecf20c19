/*
 * Places a debris object on the island surface under its parent and tilts it to the averaged
 * ground slope. SetPosition casts down onto the Island layer to find the surface point, then
 * samples four neighbouring points one unit away and averages their normals. If the first cast
 * misses, the object stays at the parent's origin with zero local rotation. Initialize runs once,
 * from Start or SetPosition, whichever comes first, and applies Size as the local scale.
 */
using UnityEngine;

// ==============================================
// Debris handles debris position on the grid
// ==============================================
public class Debris : MonoBehaviour 
{
	public Vector3 Size = new Vector3(0.65f, 0.65f, 0.65f);
	public float Yoffset = 0.2f;
	
	private Transform _transform;
	private bool _initialized = false;
	
	void Start()
	{
		Initialize();
	}
		
	private void Initialize()
	{
		if(_initialized)
		{
			return;
		}
		
		_initialized = true;
		
		_transform = transform;
		
		_transform.localScale = Size;
	}
	
	public void SetPosition(float islandScale)
	{
		Initialize();
		
		// Zeroing the local rotation makes this object's up match the parent's up for the
		// neighbour casts below.
		_transform.localPosition = Vector3.zero;
		_transform.localEulerAngles = Vector3.zero;
		
		RaycastHit hit;

        // Get parent object (the prop)
	    Transform parent = this.transform.parent;


        // Get a new y position based on grid island collider at the current (x_z) position
        if (Physics.Raycast(parent.position + parent.up * 5f, -parent.up, out hit, Mathf.Infinity, 1 << PhysicsLayers.Island) &&
            hit.collider.gameObject.layer == PhysicsLayers.Island)
        {
            Vector3 newPosition = hit.point;
			// The lift scales with the island, e.g. islandScale 2 and Yoffset 0.2 raise it by 0.4
			// in world y.
			newPosition.y += islandScale*Yoffset;
			_transform.position = newPosition;
           
		    Vector3 normal = hit.normal;
			int   positionCount = 1;

            // Ramp island normal for all 4 directions		
		    var adjustmentDirections = new Vector3[4];
		    adjustmentDirections[0] = parent.forward;
		    adjustmentDirections[1] = -parent.forward;
		    adjustmentDirections[2] = -parent.right;
		    adjustmentDirections[3] = parent.right;
		
		    foreach(Vector3 direction in adjustmentDirections)
		    {
			    Vector3 position = direction + newPosition + parent.up * 5;
                if (Physics.Raycast(position, -_transform.up * 10f, out hit, Mathf.Infinity, 1 << PhysicsLayers.Island) &&
                    hit.collider.gameObject.layer == PhysicsLayers.Island)
                {
                    normal += hit.normal;
				    positionCount ++;
			    }
		    }
			
		    // Divides by the number of hits, e.g. the centre plus three neighbours gives the sum
		    // divided by 4.
		    _transform.up = normal/positionCount;
		}
	}
	
	void OnDrawGizmosSelected()
	{
	}
}
