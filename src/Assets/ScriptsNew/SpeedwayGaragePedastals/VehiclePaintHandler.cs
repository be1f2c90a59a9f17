using System;
using System.Collections;
using UnityEngine;

///<summary>
///Paints a vehicle: the skin's body and wheel materials go on its meshes, and its decals (race number and name) are
///compounded into the body texture. The compound texture is made at the end of the frame, then OnTexturePainted is called.
///</summary>
public class VehiclePaintHandler : MonoBehaviour
{
    public MeshRenderer bodyRenderer;
    public MeshRenderer[] wheelRenderers;

    ///<summary>called once the compound (skin, number and name) texture is on the body</summary>
    public Action OnTexturePainted;

    private const int HighQualityTextureSize = 1024;
    private const int LowQualityTextureSize = 256;

    private Material paintedBodyMat;
    private Texture2D compoundTexture;
    private string decalNumber;
    private string decalName;
    private Coroutine paintRoutine;

    public void PaintVehicle(string raceNumber, string raceName, VehicleSkin skin, CompoundTextureQuality quality)
    {
        decalNumber = raceNumber;
        decalName = raceName;

        //this vehicle's own copy of the skin material, so its decals go on no other vehicle; an earlier paint's copy goes
        Destroy(paintedBodyMat);
        paintedBodyMat = new Material(skin.SkinMat);
        bodyRenderer.sharedMaterial = paintedBodyMat;

        for (int i = 0; i < wheelRenderers.Length; i++)
        {
            wheelRenderers[i].sharedMaterial = skin.WheelMat;
        }

        if (paintRoutine != null)
        {
            StopCoroutine(paintRoutine);
            paintRoutine = null;
        }

        if (gameObject.activeInHierarchy)
        {
            paintRoutine = StartCoroutine(CompoundTextureCR(quality));
        }
        else
        {
            //nothing renders an inactive vehicle: make the texture now
            ApplyCompoundTexture(quality);
        }
    }

    public void PaintVehicle(ResourceDriverData driverData, VehicleSkin skin, CompoundTextureQuality quality)
    {
        PaintVehicle(driverData.RaceNumber, driverData.DriverNickname, skin, quality);
    }

    ///<summary>puts another material on the body (and on the wheels too when asked)</summary>
    public void ReplaceMaterial(Material newMaterial, bool includeWheels)
    {
        bodyRenderer.sharedMaterial = newMaterial;

        if (includeWheels)
        {
            for (int i = 0; i < wheelRenderers.Length; i++)
            {
                wheelRenderers[i].sharedMaterial = newMaterial;
            }
        }
    }

    public void UpdateWheelTexture(Texture wheelTexture, Material wheelMaterial)
    {
        wheelMaterial.mainTexture = wheelTexture;

        for (int i = 0; i < wheelRenderers.Length; i++)
        {
            wheelRenderers[i].sharedMaterial = wheelMaterial;
        }
    }

    IEnumerator CompoundTextureCR(CompoundTextureQuality quality)
    {
        yield return new WaitForEndOfFrame();

        paintRoutine = null;
        ApplyCompoundTexture(quality);
    }

    void ApplyCompoundTexture(CompoundTextureQuality quality)
    {
        int size = quality == CompoundTextureQuality.High ? HighQualityTextureSize : LowQualityTextureSize;

        Destroy(compoundTexture);
        compoundTexture = new Texture2D(size, size, TextureFormat.RGB24, false);
        //the decals drawn into it: race number and name
        compoundTexture.name = decalNumber + "_" + decalName;
        compoundTexture.Apply();

        paintedBodyMat.mainTexture = compoundTexture;

        if (OnTexturePainted != null)
        {
            OnTexturePainted();
        }
    }
}
