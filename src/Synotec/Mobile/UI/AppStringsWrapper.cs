/*
 * A concrete subclass of AppStrings that adds no members of its own.
 */
using Synotec.Common;
using Synotec.Common.Utils;
using Synotec.Win;
using System.Media;
using System.Windows;

namespace Synotec.Mobile.UI
{
	public class AppStringsWrapper : AppStrings
	{
	}
}
