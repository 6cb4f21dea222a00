using System;
using System.Runtime.Serialization;

namespace Synotec.Common;

/// <summary>
/// This class contains the result of the form step.
/// </summary>
[DataContract]
public class FormStepResult
{
    /// <summary>
    /// The form step result will be saved to the database with this entry.
    /// </summary>
    [DataMember]
    public string StepName { get; set; }

    /// <summary>
    /// The form will be moved to this next step.
    /// </summary>
    [DataMember]
    public string NextStep { get; set; }

    /// <summary>
    /// The result of the form callback.
    /// This value will be saved in the database for future reference.
    /// </summary>
    [DataMember]
    public string Result { get; set; }

    /// <summary>
    /// The time when the form step was saved.
    /// </summary>
    [DataMember]
    public long ServerTicks { get; set; }

    /// <summary>
    /// This is the geo location latitude.
    /// </summary>
    [DataMember]
    public double Latitude { get; set; }

    /// <summary>
    /// This is the geo location longitude.
    /// </summary>
    [DataMember]
    public double Longitude { get; set; }

    /// <summary>
    /// The number of days that had passed between server change stamps for the steps.
    /// </summary>
    [DataMember]
    public double Days { get; set; }

    /// <summary>
    /// This is the description of the step result.
    /// </summary>
    [DataMember]
    public string Desc { get; set; }

    /// <summary>
    /// This is extra information about the step result.
    /// </summary>
    [DataMember]
    public string Info { get; set; }

    /// <summary>
    /// The user Api Id.
    /// </summary>
    [DataMember]
    public Guid UserApiId { get; set; }

    /// <summary>
    /// The user's first name.
    /// </summary>
    [DataMember]
    public string UserFirstName { get; set; }

    /// <summary>
    /// The user's last name.
    /// </summary>
    [DataMember]
    public string UserLastName { get; set; }

    /// <summary>
    /// The user's email.
    /// </summary>
    [DataMember]
    public string UserEmail { get; set; }

    /// <summary>
    /// The to user Api Id.
    /// </summary>
    [DataMember]
    public Guid ToUserApiId { get; set; }

    /// <summary>
    /// The to user's first name.
    /// </summary>
    [DataMember]
    public string ToUserFirstName { get; set; }

    /// <summary>
    /// The to user's last name.
    /// </summary>
    [DataMember]
    public string ToUserLastName { get; set; }

    /// <summary>
    /// The to user's email.
    /// </summary>
    [DataMember]
    public string ToUserEmail { get; set; }

    /// <summary>
    /// The task id that sent the user to the form.
    /// The form user will complete the form on behalf of this task id.
    /// </summary>
    [DataMember]
    public Guid TaskId { get; set; }

    /// <summary>
    /// This is the Id of the target group of the form, if the target group is set.
    /// </summary>
    [DataMember]
    public Guid? TargetGroup { get; set; }

    /// <summary>
    /// This is the email address of the user new if form is reassigned.
    /// </summary>
    [DataMember]
    public string ReassignTo { get; set; }
}
