/*
 * Shows procedure tasks as bookmark items and raises OnClick with a task's data when its item is
 * clicked.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class BookmarkList : UIListView<int, ProcedureTask, BookmarkListItem>
	{
		public event Action<ProcedureTask> OnClick;
		
		protected override void ItemSetup(BookmarkListItem item, int id, ProcedureTask data)
		{
			base.ItemSetup(item, id, data);
			// Assigning the handler rather than adding to it means a reused item keeps only the
			// current list's handler.
			item.OnClick = ItemClicked;
		}

		void ItemClicked(ProcedureTask procedureTask)
		{
			OnClick?.Invoke(procedureTask);
		}
	}
}
