using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The garage of the map scene: a pedestal per vehicle skin (painted with that skin), and the garage camera that
/// moves from pedestal to pedestal.
/// </summary>
public class MenuGarageManager : MonoBehaviour
{
    public MenuGarageCamera garageCamera;
    public GaragePedastalSetup pedastalPrefab;
    public Transform pedastalParent;
    public float xPerPedastal = 10f;
    [SerializeField] GarageVehiclesData garageVehicleData;

    List<GaragePedastalSetup> allPedastals = new List<GaragePedastalSetup>();
    List<string> pedastalSkinIDs = new List<string>();
    int currentIndex;
    string skinToShow = string.Empty;
    bool garageOpen;

    public string CurrentSkinID
    {
        get { return pedastalSkinIDs.Count > 0 ? pedastalSkinIDs[currentIndex] : string.Empty; }
    }

    void BuildPedastals()
    {
        if (allPedastals.Count > 0)
        {
            return;
        }

        List<SkinPartDisplayData> skins = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData;
        for (int i = 0; i < skins.Count; i++)
        {
            string skinID = skins[i].itemRef.skinID;
            VehicleSkins skin = garageVehicleData.GetVehicleSkin(skinID);
            if (skin == null)
            {
                continue;
            }

            GaragePedastalSetup pedastal = Instantiate(pedastalPrefab, pedastalParent);
            pedastal.transform.localPosition = new Vector3(xPerPedastal * allPedastals.Count, 0f, 0f);
            pedastal.gameObject.SetActive(true);
            pedastal.PaintAllObjects(skin);

            allPedastals.Add(pedastal);
            pedastalSkinIDs.Add(skinID);
        }
    }

    /// <summary>Turns the garage on at the skin asked for by MoveToSpecificSkin, else at the player's skin.</summary>
    public void OpenMenuGarage()
    {
        BuildPedastals();
        garageOpen = true;
        garageCamera.ActivateGarageCamera();

        string skinID = string.IsNullOrEmpty(skinToShow) ? SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID : skinToShow;
        skinToShow = string.Empty;

        int index = pedastalSkinIDs.IndexOf(skinID);
        ShowPedastal(index >= 0 ? index : 0);
    }

    public void CloseMenuGarage()
    {
        garageOpen = false;

        for (int i = 0; i < allPedastals.Count; i++)
        {
            allPedastals[i].ExitCurrentActivePedastal();
        }

        garageCamera.DeactivateGarageCamera();
    }

    public void MoveToSpecificSkin(string skinID)
    {
        if (garageOpen)
        {
            int index = pedastalSkinIDs.IndexOf(skinID);
            if (index >= 0)
            {
                ShowPedastal(index);
            }
        }
        else
        {
            skinToShow = skinID;
        }
    }

    /// <summary>
    /// Puts the skin on show on the player's vehicles. A skin the player doesn't own yet is theirs once all of its
    /// parts are collected; until then it can't be equipped.
    /// </summary>
    public void EquipCurrentSkin()
    {
        string skinID = CurrentSkinID;
        SprintPlayerProfile profile = SpeedwayGameManager.Instance.sprintPlayerProfile;
        if (!profile.ownedVehicleSkinIDs.Contains(skinID))
        {
            if (!PartsComplete(skinID))
            {
                return;
            }
            profile.ReceiveNewVehicleSkin(skinID);
        }

        profile.EquipVehicleSkin(skinID);
        allPedastals[currentIndex].ThisGarageEquipped();
    }

    public bool PartsComplete(string skinID)
    {
        SkinPartDisplayData parts = SpeedwayGameManager.Instance.rewardsMan.GetSkinDisplayData(skinID);
        return parts != null && parts.currentNumber >= parts.skinData.PartTotals;
    }

    public void MoveLeft()
    {
        if (currentIndex > 0)
        {
            ShowPedastal(currentIndex - 1);
        }
    }

    public void MoveRight()
    {
        if (currentIndex < allPedastals.Count - 1)
        {
            ShowPedastal(currentIndex + 1);
        }
    }

    void ShowPedastal(int index)
    {
        if (allPedastals.Count == 0)
        {
            return;
        }

        allPedastals[currentIndex].ExitCurrentActivePedastal();
        currentIndex = index;
        garageCamera.MoveToNextPedastal(currentIndex);
        allPedastals[currentIndex].SetupCurrentActivePedastal();
    }
}
