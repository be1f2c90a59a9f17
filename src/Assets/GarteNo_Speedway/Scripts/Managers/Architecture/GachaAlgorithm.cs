using UnityEngine;

/// <summary>
/// Opens reward boxes: what a box holds is drawn from its data (soft and hard currency, a skin part, tiles)
/// and given to the player.
/// </summary>
[System.Serializable]
public class GachaAlgorithm
{
    private const string TileDraw = "tile";

    public GachaContents RewardBoxContents(string boxID, bool fastTracked)
    {
        ResourceBoxesData boxData = StickJsonData.Boxes.GetData<ResourceBoxesData>(boxID);
        RewardManager rewardsMan = SpeedwayGameManager.Instance.rewardsMan;
        MetaRoadTileManager roadTileMan = SpeedwayGameManager.Instance.roadTileMan;

        GachaContents contents = new GachaContents();
        contents.boxData = boxData;
        contents.fastTracked = fastTracked;

        // soft currency: an amount in the box's range, times the player's level in the box's level array
        contents.softCurrency = Random.Range(boxData.SoftCurrency[0], boxData.SoftCurrency[1] + 1)
            * SpeedwayGameManager.Instance.sprintPlayerProfile.GetSoftRewardForArrayID(boxData.SoftCurrencyLevel);
        rewardsMan.AddReward(RewardType.Soft_Currency, contents.softCurrency, "Box", boxID);

        // hard currency, by chance
        if (Random.Range(0, 100) < boxData.HardChance)
        {
            contents.hardCurrency = Random.Range(boxData.HardCurrency[0], boxData.HardCurrency[1] + 1);
            if (contents.hardCurrency > 0)
            {
                rewardsMan.AddReward(RewardType.Hard_Currency, contents.hardCurrency, "Box", boxID);
            }
        }

        // a part of one of the box's skins, by chance
        if (boxData.SkinProb.Length > 0 && Random.Range(0, 100) < boxData.PartChance)
        {
            string skinID = boxData.SkinProb[Random.Range(0, boxData.SkinProb.Length)];
            SkinPartDisplayData partData = rewardsMan.GetSkinDisplayData(skinID);
            if (partData != null)
            {
                rewardsMan.AddSkinPart(skinID, 1);
                contents.partItem.Add(partData);
            }
        }

        // one draw of the box's gacha: a tile draw gives any road tile
        if (boxData.GachaProb.Length > 0 && boxData.GachaProb[Random.Range(0, boxData.GachaProb.Length)] == TileDraw)
        {
            GrabTilePieceItem tileItem = roadTileMan.allTileItems[Random.Range(0, roadTileMan.allTileItems.Count)];
            roadTileMan.AddNewTile(tileItem);
            contents.tileItems.Add(tileItem);
        }

        // and the tiles the box always holds
        for (int i = 0; i < boxData.PresetTiles.Length; i++)
        {
            AddNewPresetTile(boxData.PresetTiles[i]);
            contents.tileItems.Add(roadTileMan.GetGrabTilePieceForID(boxData.PresetTiles[i]));
        }

        return contents;
    }

    public ResourceSkinOddsData GachaPartItemForSkinOdds(string skinOddsID)
    {
        return StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(skinOddsID);
    }

    public void AddNewPresetTile(string tileID)
    {
        SpeedwayGameManager.Instance.roadTileMan.AddNewTile(tileID);
    }
}
