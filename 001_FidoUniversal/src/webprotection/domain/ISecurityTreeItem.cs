/*
 * A security tree node exposing its own key and type ID and its parent's; keys are nullable and
 * hasSecurityTreeParent reports a parent.
 */
namespace FidoUniversal.webprotection.domain {
    public interface ISecurityTreeItem {
        int? SecurityTreeItemKey {
            get;
        }

        int SecurityTreeItemTypeID {
            get;
        }

        int? SecurityTreeParentKey {
            get;
        }

        int SecurityTreeParentTypeID {
            get;
        }

        bool hasSecurityTreeParent();
    }
}
