/*
 * A single notification with title, body, and sent and read times; Read is a plain DateTime, so it
 * can never be null.
 */
using System;
using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
	public class NotificationDetailModel : BaseViewModel
	{
		public string Id
		{
			get;
			set;
		}

		public string Title
		{
			get;
			set;
		}

		public string Body
		{
			get;
			set;
		}

		public DateTime Read
		{
			get;
			set;
		}

		public DateTime Sent
		{
			get;
			set;
		}
	}
}
