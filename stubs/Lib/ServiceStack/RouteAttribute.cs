// Stand-in for ServiceStack's DTO route metadata (ServiceStack.Interfaces is not served by any registry here): the
// [Route] attribute that the service DTOs carry, in the two namespaces the DTO files import. Not ServiceStack's own code.
using System;

namespace ServiceStack.ServiceHost
{
    /// <summary>Marks a request DTO with the service path it is sent to and the HTTP verbs ("GET", "POST,PUT") it takes.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path) : this(path, null) { }

        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; set; }

        /// <summary>Comma-separated verbs; null means any verb.</summary>
        public string Verbs { get; set; }
    }
}

namespace ServiceStack
{
    /// <summary>The same route metadata for DTO files that import only <c>ServiceStack</c>.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : ServiceHost.RouteAttribute
    {
        public RouteAttribute(string path) : base(path) { }

        public RouteAttribute(string path, string verbs) : base(path, verbs) { }
    }
}
