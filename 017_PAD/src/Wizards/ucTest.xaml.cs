/*
 * Shows a static HTML page in the browser control wbGmap and then asks that page to play a video.
 * On load, OnDirectionLoadClick reads the application resource StaticFile/HTMLPage1.htm and
 * navigates wbGmap to its stream. When navigation completes, wbGmap_LoadCompleted builds an object
 * element for the video and calls the page's showLoading script function with it. The ILoss
 * members are only stored or forwarded: messages go out through InvokeMessage, and status updates
 * through UpdateWorkflowStatus.
 */
using PAD.Loss;
using PAD.Mitigation;
using PredictADry.BizLogic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;

namespace PAD.Wizards
{
	public partial class ucTest : UserControl, ILoss, IUpdateStatus
	{
		#region Local Variables

		private bool _downloadSource;

		#endregion

		#region Constructors

		public ucTest()
		{
			InitializeComponent();

			// Subscribed in the constructor, before Loaded triggers navigation, so the completion
			// of the first page load is seen.
			wbGmap.LoadCompleted += wbGmap_LoadCompleted;
		}

		#endregion

		#region Implemented Iterfaces

		public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }
		public PredictADry.BizLogic.Loss Loss { get; set; }

		/// <summary>
		/// Invoke the message on screen
		/// </summary>
		private event InvokeMessageDelegate _invokeMessage;

		public event InvokeMessageDelegate InvokeMessage
		{
			add { _invokeMessage += value; }
			remove { _invokeMessage -= value; }
		}

		protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
		{
			if (_invokeMessage != null) _invokeMessage(message, sensitivity);
		}
		/// <summary>
		/// Turns an exception into a one-line message; the method name comes from TargetSite, or
		/// "Unknown" when that is null.
		/// </summary>
		protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity)
		{
			string target = "Unknown";
			if (ex.TargetSite != null) target = ex.TargetSite.Name;
			string message = string.Format("Exception : {0}, Target: {1}", ex.Message, target);
			OnInvokeMessage(message, sensitivity);
		}

		public Action UpdateWorkflowStatus { get; set; }

		public void OnUpdateWorkflowStatus()
		{
			// Raising status updates is a no-op when no callback is attached.
			if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
		}
		#endregion

		#region Class Properties

		/// <summary>
		/// Parent Loss Module
		/// </summary>
		public ucLossExplorer LossModule { get; set; }

		public Action<string> LoadContentMethod { get; set; }
		private void OnLoadContentMethod(string contentName)
		{
			if (LoadContentMethod != null) LoadContentMethod(contentName);
		}
		private bool DownloadSource
		{
			get { return _downloadSource; }
			set { _downloadSource = value; }
		}
		#endregion

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			OnDirectionLoadClick();
		}

		private void OnDirectionLoadClick()
		{
			// Reading from the resources
			StreamResourceInfo sri = Application.GetResourceStream(new Uri("StaticFile/HTMLPage1.htm", UriKind.Relative));
			// Navigation happens only when stream information is returned for the resource;
			// otherwise the browser stays blank.
			if (sri != null)
			{
				wbGmap.NavigateToStream(sri.Stream);
			}
		}

		private void wbGmap_LoadCompleted(object sender, NavigationEventArgs e)
		{
			string link = "https://help.example/helpfiles/ipadvideos/02.help.dates_tab720p.mp4";
			// Markup for a 700 by 700 object element whose src parameter is the link above, with
			// autoplay turned on.
			string script = @"<object type=""video/mp4"" width=""700"" height=""700""><param name=""src"" value=""" + link + @"""" + @" /><param name=""autoplay"" value=""true"" /></object>";
			// The argument order must match the showLoading function in the loaded page: a flag,
			// the markup, then this control.
			wbGmap.InvokeScript("showLoading", new object[] { true, script, this });
		}

		public void Test() { }
	}
}
