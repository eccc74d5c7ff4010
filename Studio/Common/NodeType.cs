/*
 * Kinds of tree node; each member name doubles as a node key prefix and image key.
 */
using System;
using System.Collections.Generic;

namespace RENLAVO.SharePoint.RADStudio.Common
{
    public enum NodeType
    {
        Site,
        Web,
        List,
        ListItem,
        ContentType,
        EventHandler,
        Workflow

    }
}
