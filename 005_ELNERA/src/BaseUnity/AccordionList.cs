/*
 * Concrete accordion list with string ids, RectTransform content and AccordionItem rows.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
    public class AccordionList : UIListView<string, RectTransform, AccordionItem> {
        
    }
}
