/*
 * Polls the notification service for the current user on a repeating timer and shows each returned
 * notification on the device, keeping a log of them on the user. RestartPolling fetches at once
 * and then schedules the timer. Each tick disables the timer while it fetches, so ticks cannot
 * overlap, and re-enables it afterwards even when the fetch fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Synotec.Common;
using Synotec.Common.ServiceModel;
using Synotec.Common.ServiceModel.Mobile.v2;
using Synotec.Mobile.Workers;
using Newtonsoft.Json;

namespace Synotec.Mobile.Abstraction {
	public class NotificationManager {
		
		/// <summary>
		/// Floor in minutes for the poll interval; zero, as the default constructor sets it, means
		/// polling never starts.
		/// </summary>
		private int _minPoll;


        public NotificationManager() {
            _minPoll = 0;
        }

        public NotificationManager(int minPoll) {
            _minPoll = minPoll;
        }

        private System.Timers.Timer _notificationTimer;

		public void RestartPolling() {
            if (_notificationTimer == null) {
                _notificationTimer = new System.Timers.Timer();
                _notificationTimer.AutoReset = true;
                _notificationTimer.Elapsed += _notificationTimer_Elapsed;
            }
            // Disabling first stops a pending tick before the immediate fetch and the new
            // interval.
            _notificationTimer.Enabled = false;

            if (_minPoll > 0) {
                AppConfig.DeviceInfo.TryUpdateBusyMessage("Updating notifications...");
                _notificationTimer_Elapsed(null, null);

                // set frequency based on settings
                var settings = AppConfig.Settings;
                var freq = settings.NotifyPollFrequency;
                // With a settings frequency of 2 and a minimum of 5, the interval is 5 minutes, or
                // 300000 ms.
                if (_minPoll > freq)
                    freq = _minPoll;

                _notificationTimer.Interval = (freq * 60 * 1000); // set time in milliseconds
                _notificationTimer.Start();
            }
        }

        public void StopPolling() {
            if (_notificationTimer != null) {
                _notificationTimer.Enabled = false;
            }
        }

		
		private void _notificationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
            _notificationTimer.Enabled = false; // stop the timer
			try {
				// The stored LastChecked is sent escaped in round-trip format, and it is replaced
				// by the server's value only after a reply that has notifications.
				string url = $"{AppConfig.Settings.ApiServiceUrl}{ServiceClient.UrlNotifications}{ServiceClient.GetServiceClientParams()}&UserId={AppConfig.User.Id}&LastChecked={Uri.EscapeDataString(AppConfig.User.LastNoticeCheck.ToString("o"))}";
                NotificationTxResponse vr = ServiceClient.Send<NotificationTxResponse>(ServiceClient.ReqType.Get, url, null);

				if(vr != null && vr.Notifications != null) {
					AppConfig.User.LastNoticeCheck = vr.LastChecked;
					var notifications = vr.Notifications.ToList();
					var log = AppConfig.User.NoticeLog ?? (AppConfig.User.NoticeLog = new List<PushMessageDto>());
					foreach(var n in notifications) {
						var bodyText = n.Body;
						AppConfig.DeviceInfo.ShowNotification(n.Title, bodyText, n.Sound ?? false, n.Url, n.ExpirySecs ?? 5);
						// remove from current list
						lock(log) {
							// An earlier entry with the same title and body is removed first, so a
							// repeated notification replaces its old copy.
							log.RemoveAll(n2 => n2.Title == n.Title && n2.Body == n.Body);
						}
						log.Add(n);
					}
				}
			}
			catch(Exception exc)
			{
				AppConfig.Logger.Error("Client.enableNotifier().run()", exc, userOverride: AppConfig.User);
			}
			_notificationTimer.Enabled = true; // restart the timer
        }
	}
}
