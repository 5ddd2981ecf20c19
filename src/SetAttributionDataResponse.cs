/*
 * Server reply to an attribution update, with parameters, AppsFlyerID and an organic flag.
 */
using Assets.Scripts.Web_Service.ServerObjects;

public class SetAttributionDataResponse : BaseServerResponse
{
   public DynamicParameter[] AttributionData;
   public string AppsFlyerID;
   public bool IsOrganic;
}
