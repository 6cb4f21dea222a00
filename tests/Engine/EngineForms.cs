/*
 * Holds one XForm as a constant string for engine tests to parse: its binds give each question a
 * type and rules, and its body gives the labels and the select's two items.
 */
namespace Tests.Engine
{
    /// <summary>
    /// A small XForm made for the tests: a text, an integer with a constraint, a select, a
    /// required field, a group shown only for adults, a calculation and a repeat.
    /// </summary>
    internal static class EngineForms
    {
        /// <summary>
        /// The age constraint accepts only 1 to 119, so 0 and 120 both fail with the message. The
        /// adult group is relevant from age 18, so 17 hides the job question and 18 shows it.
        /// age_months is calculated from age, so 40 gives 480. email is required, instanceID is
        /// preloaded with a uid, and the child group repeats cname.
        /// </summary>
        public const string Survey = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"" xmlns:jr=""http://openrosa.org/javarosa"">
  <h:head><h:title>Survey</h:title>
  <model>
    <instance>
      <data id=""survey"">
        <name/>
        <age/>
        <colour/>
        <email/>
        <adult><job/></adult>
        <age_months/>
        <child><cname/></child>
        <meta><instanceID/></meta>
      </data>
    </instance>
    <bind nodeset=""/data/name"" type=""string""/>
    <bind nodeset=""/data/age"" type=""int"" constraint="". &gt; 0 and . &lt; 120"" jr:constraintMsg=""Age must be 1 to 119""/>
    <bind nodeset=""/data/colour"" type=""select1""/>
    <bind nodeset=""/data/email"" type=""string"" required=""true()""/>
    <bind nodeset=""/data/adult"" relevant=""/data/age &gt;= 18""/>
    <bind nodeset=""/data/adult/job"" type=""string""/>
    <bind nodeset=""/data/age_months"" type=""int"" calculate=""/data/age * 12""/>
    <bind nodeset=""/data/child/cname"" type=""string""/>
    <bind nodeset=""/data/meta/instanceID"" type=""string"" jr:preload=""uid""/>
  </model></h:head>
  <h:body>
    <input ref=""/data/name""><label>Name</label></input>
    <input ref=""/data/age""><label>Age</label></input>
    <select1 ref=""/data/colour""><label>Colour</label>
      <item><label>Red</label><value>r</value></item>
      <item><label>Blue</label><value>b</value></item>
    </select1>
    <input ref=""/data/email""><label>Email</label></input>
    <group ref=""/data/adult""><label>Adult</label>
      <input ref=""job""><label>Job</label></input>
    </group>
    <group ref=""/data/child""><label>Children</label>
      <repeat nodeset=""/data/child"">
        <input ref=""cname""><label>Child name</label></input>
      </repeat>
    </group>
  </h:body>
</h:html>";
    }
}
