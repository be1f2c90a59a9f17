/*
 * Serializable skin-quest record: its data reference, three tracked quest types each with an
 * achieved flag and progress, plus overall ready, collected and purchased flags.
 */
using System;

[Serializable]
public class SkinQuestReference
{
    public ResourceQuestsData questDataRef;

    public QuestType statType_1;
    public bool achieved_1;
    public float questProgress_1;

    public QuestType statType_2;
    public bool achieved_2;
    public float questProgress_2;

    public QuestType statType_3;
    public bool achieved_3;
    public float questProgress_3;

    public bool questReadyToCollect;
    public bool questCollected;
    public bool questPurchased;
}
