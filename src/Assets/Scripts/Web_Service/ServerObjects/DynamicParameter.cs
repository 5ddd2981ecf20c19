/*
 * A plain name and value pair of strings with no behavior.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class DynamicParameter
    {
        public string Name;
        public string Value;
    }
}
