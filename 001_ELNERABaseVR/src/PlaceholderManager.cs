/*
 * Tooltip that shows the linked placeholder on all clients when it activates and hides it again
 * when it deactivates.
 */
namespace ELNERA.BaseVR
{
    public class PlaceholderManager : TooltipManager
    {
        public PlaceholderDisplay Placeholder;
        
        protected override void OnActivate()
        {
            Placeholder.Show();
        }

        protected override void OnDeactivate()
        {
            Placeholder.Hide();
        }
    }
}
