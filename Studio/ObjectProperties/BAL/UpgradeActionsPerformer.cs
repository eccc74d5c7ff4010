/*
 * Abstract base where subclasses supply pre- and post-actions; its public SPWeb field CurrentWeb
 * starts null.
 */
using Microsoft.SharePoint;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public abstract class UpgradeActionsPerformer
    {
        public SPWeb CurrentWeb = null;

        public abstract void PerformPreActions();
        public abstract void PerformPostActions();
    }
}
