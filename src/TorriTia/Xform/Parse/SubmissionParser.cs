/*
 * Builds a submission profile that carries only the given reference, and tells whether a
 * submission method name is one of the three that send the instance.
 */
using TorriTia.Core.Model;
using TorriTia.Model.Xform;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace TorriTia.Xform.Parse
{
  public class SubmissionParser
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual SubmissionProfile ParseSubmission(string method, string action, XPathReference refvar, XElement element)
    {
      return new SubmissionProfile(refvar);
    }

    /// <summary>
    /// The methods that send the instance XML: post, put and form-data-post.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool MatchesCustomMethod(string method)
    {
      // A null method becomes empty and so matches nothing; lowercasing first lets "POST" or "Put"
      // match too.
      string m = method == null ? "" : method.ToLowerInvariant();
      return m == "post" || m == "put" || m == "form-data-post";
    }
  }
}
