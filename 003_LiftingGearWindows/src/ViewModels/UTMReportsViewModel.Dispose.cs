/*
 * Makes UTMReportsViewModel disposable, with a Dispose that releases nothing.
 */
using System;

namespace LiftingGear_Windows.ViewModels
{
	public partial class UTMReportsViewModel : BaseViewModel, IDisposable
	{
		public void Dispose()
		{
		}
	}
}
