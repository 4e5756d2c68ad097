/*
 * Component with one public boolean field and an empty Start.
 */
using UnityEngine;

public class NetEntity : MonoBehaviour
{
	public bool 뉒;

	void Start()
	{
	}
}
