/*
 * Data shapes for a mobile task search. A client posts TaskSearch to the v2 route, and
 * TaskSearchResponse returns task ids, new TaskData items, user data and a timestamp. Each
 * TaskData nests its activity and file lists.
 */
using System;
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using ServiceStack.DataAnnotations;
using ServiceStack.ServiceInterface.ServiceModel;
using ServiceStack.ServiceInterface;
using Synotec;
namespace Synotec.Common.ServiceModel.Mobile
{
	public class TaskData
	{
		public Guid Id {get;set;}
		public int ProviderId {get;set;}
		public Guid AppUserId {get;set;}
		public string Name {get;set;}
		public string ExternalId {get;set;}
		public string Icon {get;set;}
		public TaskStatus Status {get;set;}
		public string StatusReason {get;set;}
		public DateTime StartBy {get;set;}
		public DateTime CompleteBy {get;set;}
		public string CompleteAtText {get;set;}
		public double CompleteAtLat {get;set;}
		public double CompleteAtLon {get;set;}
		public int PerformWithin {get;set;}
		public string AdditionalInfo {get;set;}
		public string UserNotes {get;set;}
		/// <summary>
		/// Property initializers make UserCanReject and DisableNotes start as true whenever the
		/// object is constructed, so a false must be set explicitly.
		/// </summary>
		public bool UserCanReject {get;set;} = true;
		/// <summary>
		/// Nullable flags tell "not set" (null) apart from an explicit false.
		/// </summary>
		public bool? UserMustClaim {get;set;}
		public bool? UserCanReassign {get;set;}
		public bool DisableNotes {get;set;} = true;
		public bool? AutoComplete {get;set;}
		public List<TaskActivityData> Activities {get;set;}
		public List<TaskFileData> Files {get;set;}
		public DateTime StartTime {get;set;}
		public DateTime CompleteTime {get;set;}
		public double ActualCompleteLat {get;set;}
		public double ActualCompleteLon {get;set;}
		public string ETag {get;set;}
	}

	public class TaskActivityData
	{
		public int SeqNo {get;set;}
		public TaskActivityType ActivityType {get;set;}
		public string Details {get;set;}
		public Guid RelatedId {get;set;}
		public Guid OutcomeId {get;set;}
		public DateTime CompleteTime {get;set;}
		/// <summary>
		/// Activities start marked complete on construction unless false is assigned.
		/// </summary>
		public bool IsComplete {get;set;} = true;
		public ScreenData Form {get;set;}
		public FormEntryData FormEntry {get;set;}
		public DocDefinitionData Doc {get;set;}
		public List<TaskFormFolder> Forms {get;set;}
		public string ETag {get;set;}
	}

	public class TaskFileData
	{
		public string Name {get;set;}
		public long FileSize {get;set;}
		public string Desc {get;set;}
		/// <summary>
		/// Starts as true on construction.
		/// </summary>
		public bool OnDemand {get;set;} = true;
	}

	/// <summary>
	/// ServiceStack maps POST requests on this path to this request type.
	/// </summary>
	[Route("/mobile/v2/tasksearch","POST")]
	public class TaskSearch
	{
		public string AccessKey {get;set;}
		public DateTime LastUpdated {get;set;}
		public List<EntityTag> TaskTags {get;set;}
	}
	
	public class TaskSearchResponse
	{
		public List<Guid> TaskIds {get;set;}
		public List<TaskData> NewTasks {get;set;}
		public UserTx UserData {get;set;}
		public DateTime LastUpdated {get;set;}
		/// <summary>
		/// ServiceStack fills ResponseStatus with error details when a handler throws, because the
		/// response type declares this property.
		/// </summary>
		public ResponseStatus ResponseStatus{get;set;}
	}
}
