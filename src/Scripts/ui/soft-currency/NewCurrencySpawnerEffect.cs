/*
 * Plays the currency-gain effect. SpawnItem instantiates a staggered burst of flying token
 * animations from a screen position and starts IncrementItems, which adds the amount to the
 * rewards UI in integer ticks paced to the spawn spacing. It then calls TokensComplete. The
 * three-argument overload can also float a value label upward. A call made while the object is
 * inactive is stored and replayed in OnEnable. Disabling the object cancels running coroutines.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;

public class NewCurrencySpawnerEffect : MonoBehaviour
{
    [Header("References")]
    public MetaRewardsUIHandler metaUIHandler;
    public RewardType rewardType;

    [Space]
    public ScreenCurrencyText screenCurrencyText = ScreenCurrencyText.None;

    [Header("Animations")]
    public SprintUIAnimationScript standardObjAni;
    public SprintUIAnimationScript rotatedObjAni;
    public SprintUIAnimationScript sparkleObjAni;

    [Header("Spawning rules")]
    public TokenSpawnArrangement[] spawnArrangement;
    [MinMaxSlider(-180, 180)]
    public Vector2 minMaxRandomRotation;
    public Vector2 minSpreadToPos;
    public Vector2 maxSpreadToPos;

    public int minTokenVal = 1;
    public int maxTokenVal = 1000;
    [Tooltip("Number of the currency that equates to a single spawn item")]
    public float spawnPerTokenNum = 1;

    public float minDelayTimer;
    public float maxDelayTimer = 1;

    [Space]
    public TextMeshProUGUI currencyValText;
    public Image standardImage;
    bool showText;
    public Vector2 toPosAniOffset;
    public float textAniTime;

    /// <summary>
    /// These fields hold one deferred spawn. A second call while inactive overwrites the first.
    /// </summary>
    private Vector2 savedFromPos = Vector2.zero;

    bool savedSpawn;
    int savedTokenNum;

    private void OnEnable()
    {
        if (savedSpawn)
        {
            savedSpawn = false;

            // The saved call is replayed through the three-argument overload, so the label
            // visibility from the stored showText is kept.
            SpawnItem(savedTokenNum, savedFromPos, showText);
        }
    }

    private void OnDisable()
    {
        CancelItemSpawning();
    }

    public void SpawnItem(int tokensNum, Vector2 fromPos)
    {
        if (gameObject.activeInHierarchy)
        {
            if (rewardType == RewardType.Parts && standardImage != null)
            {
                standardImage.sprite = MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.itemRef.skinPartSprite;
            }

            // The spawn count is the amount divided by spawnPerTokenNum, clamped to the min/max
            // range. For example, 250 tokens at 10 per spawn gives 25 spawns. With delays 0 and 1,
            // they are spaced 0.04 s apart. For 3 tokens at 10 per spawn, the count 0 is clamped
            // up to 1.
            int numSpawns = (int)(tokensNum / spawnPerTokenNum);
            numSpawns = Mathf.Clamp(numSpawns, minTokenVal, maxTokenVal);
            float timeBetweenSpawns = (maxDelayTimer - minDelayTimer) / numSpawns;
            for (int i = 0; i < numSpawns; i++)
            {
                SprintUIAnimationScript aniToSpawn = standardObjAni;
                // The arrangement array is cycled by index. Entries other than Currency_Rotate and
                // Sparkle keep the standard animation.
                int index = i % spawnArrangement.Length;
                switch (spawnArrangement[index])
                {
                    case TokenSpawnArrangement.Currency_Rotate:
                        aniToSpawn = rotatedObjAni;
                        break;
                    case TokenSpawnArrangement.Sparkle:
                        aniToSpawn = sparkleObjAni;
                        break;
                }

                SprintUIAnimationScript tempSpawn = Instantiate(aniToSpawn, transform);
                tempSpawn.thisRectTransform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(minMaxRandomRotation.x, minMaxRandomRotation.y));
                // The start point is made relative to this object's anchored position, because the
                // clones are children of this transform.
                tempSpawn.fromPos = fromPos - gameObject.GetComponent<RectTransform>().anchoredPosition;
                tempSpawn.toPos = tempSpawn.fromPos;
                tempSpawn.toPos.x += UnityEngine.Random.Range(minSpreadToPos.x, maxSpreadToPos.x);
                tempSpawn.toPos.y += UnityEngine.Random.Range(minSpreadToPos.y, maxSpreadToPos.y);

                tempSpawn.delayTimer = timeBetweenSpawns * i;

                tempSpawn.gameObject.SetActive(true);
            }

            // This is the share each spawn stands for, which may be fractional. In the 3-token
            // case above, the single spawn carries 3.
            float tokensPerSpawn = ((float)tokensNum) / numSpawns;
            StartCoroutine(IncrementItems(numSpawns, tokensPerSpawn, timeBetweenSpawns));
        }
        else
        {
            savedSpawn = true;
            savedTokenNum = tokensNum;
            savedFromPos = fromPos;
        }
    }

    public void SpawnItem(int tokensNum, Vector2 fromPos, bool showTokens)
    {
        showText = showTokens;

        // The label appears only when the object is active. Otherwise it is hidden here, and the
        // spawn itself is deferred by the call below.
        if (showText && gameObject.activeInHierarchy)
        {
            currencyValText.gameObject.SetActive(true);
            currencyValText.text = tokensNum.ToString();
            Vector3 currencyValTextPos = fromPos - gameObject.GetComponent<RectTransform>().anchoredPosition;
            currencyValText.GetComponent<RectTransform>().anchoredPosition = currencyValTextPos;

            StartCoroutine(TextMoverAni(currencyValTextPos));
        }
        else
        {
            currencyValText.gameObject.SetActive(false);
        }

        SpawnItem(tokensNum, fromPos);

        // Moved to last sibling after the clones are instantiated, so the label draws on top of
        // them.
        currencyValText.transform.SetAsLastSibling();
    }

    IEnumerator IncrementItems(int spawnNum, float countPerSpawn, float delaySpread)
    {
        // Ticking starts only after one standard animation plus its completion animation has
        // played.
        float delayForTick = standardObjAni.animationTimer + standardObjAni.animationOnComplete.animationTimer;
        yield return new WaitForSeconds(delayForTick);

        float totalNum = spawnNum * countPerSpawn;
        float timer = 0;
        float lastTimer = Time.timeSinceLevelLoad;
        int extraGoldAmount = 0;

        while (timer < totalNum)
        {
            // Adds the whole-number part gained this step, so fractional shares add up exactly.
            // For example, at 2.5 per spawn over 10 the ticks add 2, 3, 2, 3.
            int tokenAddNum = (int)(timer + countPerSpawn) - (int)timer;
            timer += countPerSpawn;

            //play SFX on all item spawned - 11/4/18
            SpeedwayGameManager.Instance.soundMan.PlaySFX(SoundFX.TokenTick, 0);

            // Trims any step that runs past the total so the sum does not exceed it, and pins the
            // timer there to end the loop.
            if (timer > totalNum)
            {
                tokenAddNum -= (int)(timer - totalNum);
                timer = totalNum;
            }

            metaUIHandler.IncrementTokensVal(rewardType, tokenAddNum);


            switch (screenCurrencyText)
            {
                case ScreenCurrencyText.Soft_Gacha:
                    MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.softCurrentTokensValText.text =
                        RewardManager.ValueToAbbreviatedValue(metaUIHandler.CurrentSoftCurrencyValue);
                    break;
                case ScreenCurrencyText.Hard_Gacha:
                    MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.hardCurrentTokensValText.text = 
                        RewardManager.ValueToAbbreviatedValue(metaUIHandler.HardCurrencyVal);
                    break;
                case ScreenCurrencyText.Parts_Gacha:
                    // The bar and count are shown while shards are below the total or the skin is
                    // not owned, and "MAX" when they are exactly at the total. Past that, each
                    // tick raises the extra-gold text by the first part item's ConversionRate. At
                    // rate 5, the third such tick shows "+15".
                    int preShardsAdd = MetaMapManager.Instance.metaRewardsUI.PreAddSkinShards;

                    if (preShardsAdd < MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.skinData.PartTotals
                    || !SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Contains(MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.skinData.SkinID))
                    {
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.partOwnedBar.fillAmount = (float)preShardsAdd / MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.skinData.PartTotals;
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.partOwnedText.text = preShardsAdd + " / " + MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.skinData.PartTotals;
                    }
                    else if (preShardsAdd == MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.currentPartReward.skinData.PartTotals)
                    {
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.partOwnedBar.fillAmount = 1;
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.partOwnedText.text = "MAX";
                    }
                    else
                    {
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.SkinExtraGoldText.gameObject.SetActive(true);
                        extraGoldAmount++;
                        MetaMapManager.Instance.metaRewardsUI.gachaUI.singleGachaItemUI.SkinExtraGoldText.text = "+" +
                            (MetaMapManager.Instance.metaRewardsUI.gachaUI.GetCurrentGacha().partItem[0].skinData.ConversionRate * extraGoldAmount).ToString("F0");
                    }
                    break;
            }

            // lastTimer moves forward one spacing per tick. When the loop falls behind schedule it
            // skips the wait, so the ticks catch up instead of drifting later.
            if (Time.timeSinceLevelLoad < lastTimer + delaySpread)
            {
                while (Time.timeSinceLevelLoad < lastTimer + delaySpread)
                {
                    yield return null;
                }

                lastTimer += delaySpread;
            }
            else
            {
                lastTimer += delaySpread;
            }
        }

        // This runs only if the coroutine finishes. CancelItemSpawning stops it before this call.
        metaUIHandler.TokensComplete(rewardType);
        showText = false;
    }

    IEnumerator TextMoverAni(Vector2 startPos)
    {
        float timer = 0;
        RectTransform rtRef = currencyValText.GetComponent<RectTransform>();
        while (timer < textAniTime)
        {
            timer += Time.deltaTime;
            // The label moves linearly from the start point by toPosAniOffset over textAniTime,
            // then hides.
            rtRef.anchoredPosition = Vector3.Lerp(startPos, startPos + toPosAniOffset, timer / textAniTime);

            yield return null;
        }

        currencyValText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the tick and label coroutines together. Already instantiated token animations are left
    /// alone.
    /// </summary>
    public void CancelItemSpawning()
    {
        currencyValText.gameObject.SetActive(false);

        StopAllCoroutines();
    }
}
