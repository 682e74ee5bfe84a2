using System;
using System.Globalization;

namespace ResourceBase
{
    /// <summary>
    /// Describes a resource dictionary of the program: its name and the culture of its texts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public class ResourceDescriptionAttribute : Attribute
    {
        public ResourceDescriptionAttribute(string name, string culture)
        {
            Name = name;
            Culture = new CultureInfo(culture);
        }

        public string Name { get; private set; }

        public CultureInfo Culture { get; private set; }

        public override string ToString()
        {
            return Culture.NativeName;
        }
    }

    /// <summary>
    /// A resource dictionary that the user can choose (a theme or a language): its description and where it is.
    /// </summary>
    public class ResourceItem
    {
        public ResourceItem(ResourceDescriptionAttribute resource, Uri source)
        {
            Resource = resource;
            Source = source;
        }

        public ResourceDescriptionAttribute Resource { get; private set; }

        public Uri Source { get; private set; }

        public override string ToString()
        {
            return Resource.Name;
        }
    }
}
