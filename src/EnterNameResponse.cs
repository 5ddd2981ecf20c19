/*
 * Response type that adds no fields to the base response.
 */
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

public class EnterNameResponse : BaseServerResponse
{
}
