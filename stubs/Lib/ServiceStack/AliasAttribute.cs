// Stand-in for ServiceStack's [Alias] data annotation (ServiceStack.Interfaces is not served by any registry here):
// the short name a DTO property is stored under. Not ServiceStack's own code.
using System;

namespace ServiceStack.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
