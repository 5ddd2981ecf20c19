using System;

namespace MideRel.DownloadableContent.Data
{
    /// <summary>
    /// Names the asset of a bundle that fills the marked package property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BundleMemberAttribute : Attribute
    {
        public BundleMemberAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
