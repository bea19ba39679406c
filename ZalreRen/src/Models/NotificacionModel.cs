/*
 * One page of notifications, with its paging counters and the detail items in Collection; all
 * members are plain auto-properties that raise no change notifications.
 */
using System.Collections.Generic;
using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
	public class NotificacionModel : BaseViewModel
	{
		public string Id
		{
			get;
			set;
		}

		public int PageSize
		{
			get;
			set;
		}

		public int NumberOfElements
		{
			get;
			set;
		}

		public int Page
		{
			get;
			set;
		}

		public int TotalPages
		{
			get;
			set;
		}

		public int TotalElements
		{
			get;
			set;
		}

		public string NotificationId
		{
			get;
			set;
		}

		public List<NotificationDetailModel> Collection
		{
			get;
			set;
		}
	}
}
