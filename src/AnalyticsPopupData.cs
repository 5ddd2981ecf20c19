/*
 * Holds the details of one popup event for analytics: type, trigger, trigger data, in-app item id
 * and action taken. Only type and trigger are required. The constructor defaults the rest to -1,
 * an empty string and ExtraData.Empty, and every property stays settable afterwards.
 */
using MideRel;
using MideRel.Logs;
using MideRel.Utils.JBMonoHelper;
using PirateKings.Framework.Services;
using PirateKings.Managers.Analytics;
using UnityEngine;
using Web_Service.ServerObjects;

public class AnalyticsPopupData
{
    public MessagePopup.PopupType PopupType { get; set; }
    public AnalyticsManager.ExtraData ActionTaken { get; set; }
    public PopupTrigger PopupTrigger { get; set; }
    public int TriggerData { get; set; }
    public string InAppItemId { get; set; }
    
    public AnalyticsPopupData(MessagePopup.PopupType popupType, PopupTrigger popupTrigger, int triggerData = -1, string inAppItemId = "", AnalyticsManager.ExtraData actionTaken = AnalyticsManager.ExtraData.Empty )
    {
        this.PopupType = popupType;
        this.PopupTrigger = popupTrigger;
        this.TriggerData = triggerData;
        this.InAppItemId = inAppItemId;
        this.ActionTaken = actionTaken;
    }
}
