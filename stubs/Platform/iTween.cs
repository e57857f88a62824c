// Stand-in for the iTween animation plug-in: the shake is not played, as nothing is drawn.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
    }
}
