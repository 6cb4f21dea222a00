/*
 * A plain holder for one child rule: the constructor stores a name, an element handler, two flags
 * and a multiplicity exactly as given, with no checks, and the three Mult constants are the named
 * multiplicity values.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TorriTia.Xform.Parse
{
  public class ChildProcessingRule
  {
    public const int MultNotAllowed = 1;

    public const int MultProcessFirstOnly = 2;

    public const int MultProcessAll = 3;

    public string name;

    public IElementHandler handler;

    public bool required;

    public bool anyLevel;

    public int multiplicity;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ChildProcessingRule(string name, IElementHandler handler, bool required, bool anyLevel, int multiplicity)
    {
      this.name = name;
      this.handler = handler;
      this.required = required;
      this.anyLevel = anyLevel;
      this.multiplicity = multiplicity;
    }
  }
}
