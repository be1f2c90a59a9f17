/*
 * Lazy persistent singleton: the first Instance read creates a GameObject and adds this component,
 * whose Awake stores it and marks it DontDestroyOnLoad.
 */
using UnityEngine;

public class UnityProxyObject : MonoBehaviour
{
    private static UnityProxyObject _instance = null;

    public static UnityProxyObject Instance
    {
        get
        {
            if( _instance == null )
            {
                GameObject proxyObject = new GameObject( "Unity Proxy Object" );
                proxyObject.AddComponent<UnityProxyObject>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if( _instance == null )
        {
            DontDestroyOnLoad( gameObject );
            _instance = this;
        }
        else
        {
            // A later copy removes only its component and leaves its GameObject in place.
            Destroy( this );
        }
    }
}
