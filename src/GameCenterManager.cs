/*
 * Marks its game object to survive scene loads once Start runs; Update does nothing.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
    #region Life cycle
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
    }
    #endregion
}
