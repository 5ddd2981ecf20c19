/*
 * Response adding one statistics object to the base response fields.
 */
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

public class GetStatisticsResponse : BaseServerResponse
{
    public Statistics Statistics;
}
