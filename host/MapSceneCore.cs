using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The map scene's objects of the core area: the dev options and the main menu's notices.</summary>
    static void BuildMapCore()
    {
        BuildMapDevOptions();
        BuildMapNotifications();
    }

    /// <summary>The map's dev options: a button opening the dev panel, and the panel's buttons (hidden in a release build).</summary>
    static void BuildMapDevOptions()
    {
        DevOptions dev = new GameObject("DevOptions", typeof(RectTransform)).AddComponent<DevOptions>();
        GameObject parent = DevChild(dev.gameObject, "DevOptionsParent");
        GameObject panel = DevChild(parent, "DevPanel");
        panel.SetActive(false);
        Set(dev, "_devOptionsParent", parent);
        Set(dev, "_devPanel", panel);
        DevButton(parent, "OpenDevButton").onClick.AddListener(dev.OpenCloseDev);
        DevButton(panel, "SkipOnBoardingButton").onClick.AddListener(dev.SkipToEndOfOnBoarding);
        DevButton(panel, "ResetDataButton").onClick.AddListener(dev.ResetDataAndGame);
        DevButton(panel, "ResetDayButton").onClick.AddListener(dev.ResetDayButton);
        DevButton(panel, "GiveTokensButton").onClick.AddListener(dev.GiveTokens);
        GameObject video = DevButton(panel, "VideoEncodingButton").gameObject;
        video.GetComponent<Button>().onClick.AddListener(dev.ToggleInEditorVideoEncoding);
        Set(dev, "_inEditorVideoEncodingLabel", DevChild(video, "Label").AddComponent<TextMeshProUGUI>());
    }

    /// <summary>The main menu's notices: the one shown after an update changed the player's map (version 3), closed by its button.</summary>
    static void BuildMapNotifications()
    {
        NotificationsUI notices = new GameObject("NotificationsUI", typeof(RectTransform)).AddComponent<NotificationsUI>();
        GameObject mapChanged = DevChild(notices.gameObject, "MapChangedNotification");
        mapChanged.SetActive(false);
        SingleNotificationUI notice = mapChanged.AddComponent<SingleNotificationUI>();
        notice.notificationID = "map_changed";
        notice.versionUpdatedTo = 3;
        DevChild(mapChanged, "Message").AddComponent<TextMeshProUGUI>().text = "The map has changed: tiles that no longer fit are back in your inventory.";
        ButtonTo(mapChanged.transform, "CloseButton", notice.DeactivateThisNotificationUI);
        notices.allNotifications = new[] { notice };
    }

    static GameObject DevChild(GameObject parent, string name)
    {
        var child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static Button DevButton(GameObject parent, string name)
    {
        GameObject button = DevChild(parent, name);
        button.AddComponent<Image>();
        return button.AddComponent<Button>();
    }
}
