using UnityEngine;

/// <summary>
/// Holds no behaviour; the component works only as a marker.
/// </summary>
public class Wall : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
