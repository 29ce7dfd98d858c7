// Stand-in for the NGUI plug-in: the label the scripts write to.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}
