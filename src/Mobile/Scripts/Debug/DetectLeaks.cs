/*
 * Shows live counts of loaded Unity objects by type, to help spot resources that are never
 * released.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetectLeaks : MonoBehaviour
{
    public List<Texture> textures = new List<Texture>();
	void Start ()
	{
        // Snapshot taken once at start and kept in the public list; FindObjectsOfTypeAll also
        // returns loaded assets outside any scene.
        Texture[] tex = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
        foreach (Texture t in tex)
        {
            textures.Add(t);
        }
	}
	
	void OnGUI()
	{
        // Each label repeats a full object search on every GUI event.
        GUILayout.Label("All " + Resources.FindObjectsOfTypeAll(typeof(Object)).Length);
        GUILayout.Label("Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
		GUILayout.Label("AudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
		GUILayout.Label("Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
		GUILayout.Label("Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
		GUILayout.Label("GameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
		GUILayout.Label("Components " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);
	}
}
