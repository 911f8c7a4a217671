/*
 * Keeps one copy of this object alive across scene loads; the first instance registers and
 * persists, and any later copy destroys itself.
 */
using UnityEngine;

public class CamerUI : MonoBehaviour
{
    public static CamerUI instance;

    void Awake()
    {
        MakeSingletone();
    }
    void MakeSingletone()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
