/*
 * Pool manager specialised for grid time labels, with all pooling inherited from the generic base.
 */
namespace ELNERA.XRProj
{
    public class GridTextManager : GridItemManager<GridTimeText>
    {
        
    }
}
