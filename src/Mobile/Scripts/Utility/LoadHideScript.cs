/*
 * Hides one assigned object through HideLoading; its Unity message methods are all empty.
 */
using UnityEngine;

public class LoadHideScript : MonoBehaviour {

    public GameObject objectToHide;

	void OnEnable () 
    {
	}
	void OnDisable () 
    {

    }
	
	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    void HideLoading()
    {
        objectToHide.SetActive(false);
    }
}
