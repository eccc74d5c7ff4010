/*
 * Builds tree nodes whose name starts with a node type followed by "##", and parses such names
 * back; splitting on single '#' characters leaves empty segments, so values sit at even indices.
 */
using System;
using System.Windows.Forms;

namespace RENLAVO.SharePoint.RADStudio.Common
{
   public class TreeNodeUtil
    {
       public readonly static TreeNodeUtil Instance = new TreeNodeUtil();

       /// <summary>
       /// The key is the type name, "##" and the display text, and the type name is also both image
       /// keys.
       /// </summary>
       public TreeNode GenerateNode(TreeNode parentNode, NodeType nodeType, string displayText)
       {
           return parentNode.Nodes.Add(nodeType.ToString() + "##" + displayText, displayText, nodeType.ToString(), nodeType.ToString());
           
       }

       public NodeType GetNodeType(string treeNodeName)
       {
           return TreeNodeUtil.Instance.ConvertToNodeType(treeNodeName.Substring(0, treeNodeName.IndexOf("##")));
       }
       public NodeType ConvertToNodeType(string treeNodeName)
       {
           // Enum.Parse throws if the first segment is not a NodeType member name.
           return (NodeType)Enum.Parse(NodeType.Site.GetType(), treeNodeName.Split("##".ToCharArray())[0]);

       }
       public string GetSiteUrl(string treeNodeName)
       {
          // For "Web##s##w", the parts are Web, "", s, "", w, so index 2 gives s.
          return treeNodeName.Split("##".ToCharArray())[2];
       }
       public string GetWebUrl(string treeNodeName)
       {
           return treeNodeName.Split("##".ToCharArray())[4];
       }
       public string GetElementUrl(string treeNodeName)
       {

           return treeNodeName.Split("##".ToCharArray())[6];
       }
       public string GetElementName(string treeNodeName)
       {
           return treeNodeName.Split("##".ToCharArray())[8];
       }
    }
}
