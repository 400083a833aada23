using System.Collections.Generic;

namespace Wizard.Plc
{
  /// <summary>
  /// The logic program's definitions and the lookups the pages make by definition name.
  /// </summary>
  public class Definitions
  {
    public Definitions(List<Definition> all)
    {
      All = all;
    }

    public List<Definition> All { get; }

    public List<Definition> Selected
    {
      get { return All.FindAll(definition => definition.IsSelected); }
    }

    public bool IsSelected(string name)
    {
      return FindIONumber(name) != 0;
    }

    /// <summary>
    /// The input or output the named definition is wired to, 0 if none.
    /// </summary>
    public int FindIONumber(string name)
    {
      var definition = All.Find(x => x.IsSelected && x.Name == name);
      return definition == null ? 0 : definition.IONumber;
    }

    /// <summary>
    /// The name of the definition wired to that input, without any board pin name; empty if none.
    /// </summary>
    public string GetInputDisplayName_NoBob(int input)
    {
      var definition = All.Find(x => x.IsSelected && !x.IsOutput && x.IONumber == input);
      return definition == null ? "" : definition.Name;
    }
  }
}
