/*
 * Runs MyDummyTcpip.Search once after a delay, ignores repeated Move calls, then destroys its own
 * object.
 */
using UnityEngine;

public class DelayMove : MonoBehaviour
{
    private bool moveFlag;

    public void Move(float time)
    {
        if (moveFlag) return;
        moveFlag = true;
        Invoke("Search", time);
    }

    private void Search()
    {
        MyDummyTcpip.Search();
        Destroy(gameObject);
    }
}
