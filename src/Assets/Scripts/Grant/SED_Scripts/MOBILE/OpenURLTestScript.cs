using UnityEngine;
using UnityEngine.UI;

public class OpenURLTestScript : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

  public void OpenDatURL()
  {
    // Opens whatever app is registered for the sticksprint URL scheme.
    Application.OpenURL("sticksprint://");
  }
}
