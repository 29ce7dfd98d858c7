/*
 * A component whose Awake has an empty body, so attaching it runs nothing.
 */
using UnityEngine;

public class EraseSmartPassButton : MonoBehaviour
{
	void Awake ()
	{
	}
}
