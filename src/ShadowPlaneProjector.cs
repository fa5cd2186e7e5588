/*
 * Keeps a shadow-receiving plane sized to its projectors. Each frame it moves projector i onto
 * caster i and takes the union of the projectors' square coverage in x and z. It then centers the
 * plane on that area at a fixed height and scales it to match.
 */
using UnityEngine;

public class ShadowPlaneProjector : ZenvaVio.CustomBehaviour {
    [SerializeField]
    private Projector[] m_projectors;
    [SerializeField]
    private Transform[] m_casterObjects;
    [SerializeField]
    private float m_height = 0.01f;

    private float m_invSizeX;
    private float m_invSizeZ;

    /**
     * Initialize variables
     */
    private void Awake() {
    	// Inverse mesh bounds turn a world span into a scale factor; the mesh's y extent is used
    	// for the scale axis that spans the z coverage.
    	MeshFilter rMeshFilter = base.GetComponent<MeshFilter>();
    	m_invSizeX = 1f / rMeshFilter.mesh.bounds.size.x;
    	m_invSizeZ = 1f / rMeshFilter.mesh.bounds.size.y;
    }
    
    private void LateUpdate() {
		for(int i = 0; i < m_casterObjects.Length;i++) {
			if (m_casterObjects[i] != null) {
		    	// Caster i drives projector i, so the arrays pair by index; a null caster leaves
		    	// its projector where it is.
		    	m_projectors[i].transform.position = m_casterObjects[i].position;
			} 
		}
    	//Calculate Min & Max of Projectors' coverage
    	float minX;
    	float maxX;
    	float minZ;
    	float maxZ;
		Vector3 l_ProjectorPos;
    	//0th elem
		l_ProjectorPos = m_projectors[0].transform.position;
    	// orthographicSize is used as a half extent, so each projector covers a square twice that
    	// size across.
    	minX = l_ProjectorPos.x - m_projectors[0].orthographicSize;
    	maxX = l_ProjectorPos.x + m_projectors[0].orthographicSize;	    		
    	minZ = l_ProjectorPos.z - m_projectors[0].orthographicSize;
    	maxZ = l_ProjectorPos.z + m_projectors[0].orthographicSize;		
    	for(int l_ProjectorCntr = 1;l_ProjectorCntr < m_projectors.Length;l_ProjectorCntr++) {
			l_ProjectorPos = m_projectors[l_ProjectorCntr].transform.position;
			minX = Mathf.Min(minX, l_ProjectorPos.x - m_projectors[l_ProjectorCntr].orthographicSize);
			maxX = Mathf.Max(maxX, l_ProjectorPos.x + m_projectors[l_ProjectorCntr].orthographicSize);
			minZ = Mathf.Min(minZ, l_ProjectorPos.z - m_projectors[l_ProjectorCntr].orthographicSize);
			maxZ = Mathf.Max(maxZ, l_ProjectorPos.z + m_projectors[l_ProjectorCntr].orthographicSize);  		
    	}       
    	//change pos and scale
    	Vector3 l_Pos = cachedTransform.position;
    	l_Pos.x = 0.5f * (minX + maxX);
    	l_Pos.y = m_height;
    	l_Pos.z = 0.5f * (minZ + maxZ);
    	
    	// For example, projectors at x 0 and 10 with size 2 give minX -2 and maxX 12, so the plane
    	// centers at 5 and, for a mesh 10 wide, scales to 1.4.
    	Vector3 l_Scale = new Vector3((maxX - minX) * m_invSizeX, 
    								  (maxZ - minZ) * m_invSizeZ, 
    								  1.0f);
    				  
    	cachedTransform.position = l_Pos; 
    	cachedTransform.localScale = l_Scale;
    }
} 
