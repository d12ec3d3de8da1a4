/*
 * Room list view. It wires each row's join click to raise OnClickJoin with that row's RoomInfo,
 * then runs the base setup.
 */
using System;
using ELNERA.BaseUnity;
using Photon.Realtime;

namespace ELNERA.XRPlatform
{
    public class RoomList : UIListView<string, RoomInfo, RoomItem>
    {
        public event Action<RoomInfo> OnClickJoin;
        protected override void ItemSetup(RoomItem item, string id, RoomInfo data)
        {
            item.OnClickJoin = () => OnClickJoin?.Invoke(data);
            base.ItemSetup(item, id, data);
        }
    }


}
