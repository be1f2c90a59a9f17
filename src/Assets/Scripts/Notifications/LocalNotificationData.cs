/*
 * Data for one notification; TriggerDate is compared against UTC or local time according to IsUTC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationData
{
	public string ID;
	public DateTime TriggerDate;
	public string Title;
	public string Message;
	public bool IsUTC;
	public Dictionary<string, string> notificationDict;

	public bool DestroyOnAppRefocus;
}
