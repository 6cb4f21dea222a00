using System.Collections.Generic;

namespace Synotec.Common.ServiceModel.Mobile
{
	/// <summary>
	/// A folder of forms carried in a task activity's details.
	/// </summary>
	public class TaskFormFolder
	{
		public List<TaskForm> Forms {get;set;}
	}

	public class TaskForm
	{
		public FormState State {get;set;}
		public List<TaskFormElement> Elements {get;set;}
	}

	public class TaskFormElement
	{
		public object Value {get;set;}
	}

	public enum FormState
	{
		BeingCompleted
	}
}
