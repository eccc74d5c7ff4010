// Stand-in for the server object model: the in-memory farm and its loader. The farm is read on first
// use from the XML file named by the environment variable FARM_FILE (unset: an empty farm), and read
// again when that variable names another file. The file's format is the stand-in's own:
//
// <farm>
//   <listTemplate type="100" featureId="GUID" />                       list templates of every site
//   <site url="http://host/sites/a">                                   a site collection
//     <user login="alice" name="Alice" />                              its users
//     <group name="Members" description=""><member login="alice" /></group>
//     <pageLayout name="ArticleLeft.aspx" />
//     <web title="A">                                                  its root site; nested <web name="sub"> are subsites
//       <roleDefinition name="Read" type="None" permissions="ViewListItems, Open" order="5" />
//       <roleAssignment member="Members" roles="Read, Contribute" />    member: a group name or a user login
//       <field title="Code" type="Text" />                             a site column (lookupList="list title" for a lookup)
//       <contentType name="Task" parent="Item"><fieldRef name="Code" /></contentType>
//       <list title="Tasks" url="Lists/Tasks" template="100" unique="true">
//         <field .../> <contentType name="Item" /> <roleAssignment .../> <item />
//         <view title="Late" type="Html" defaultView="false"><fieldRef name="Title" /></view>
//         <eventReceiver type="ItemAdded" assembly="..." class="..." /> <workflow name="Approval" />
//         <page url="Pages/home.aspx" title="Home" layout="ArticleLeft.aspx">
//           <contentEditor title="Intro">text</contentEditor> <image title="Logo" imageLink="/logo.png" />
//         </page>
//       </list>
//       <eventReceiver .../> <feature name="..." id="GUID" scope="Web" /> <file name="default.aspx" title="Home" />
//       <quickLaunch><node title="Lists" url="/sites/a/_layouts/viewlsts.aspx"><node title="Tasks" url="..." /></node></quickLaunch>
//       <topNav><node title="Home" url="/sites/a" /></topNav>
//     </web>
//   </site>
// </farm>
//
// Any other attribute sets the property of that name (ignoring case), e.g. description, onQuickLaunch,
// enableVersioning, rowLimit; on a navigation node it becomes an entry of its Properties (nodeType="Area").
// A subsite or list with unique="true" has its own role assignments; else it inherits, and its
// parent's assignments can be read there but not changed. A subsite with roleDefinition elements has
// its own permission levels. Lists are read in order, so a lookup column names a list declared before it.
// As the server does, the stand-in refuses a role assignment without a permission level or a null
// level, and ends an enumeration of navigation nodes that are added or deleted meanwhile.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    internal static class Farm
    {
        private static readonly object Lock = new object();
        private static string _loadedFrom;
        private static List<SPSite> _sites = new List<SPSite>();
        private static List<SPListTemplate> _templates = new List<SPListTemplate>();
        private static int _lastId;

        internal static int NextId() { return Interlocked.Increment(ref _lastId); }

        internal static List<SPSite> Sites()
        {
            lock (Lock)
            {
                string file = Environment.GetEnvironmentVariable("FARM_FILE") ?? string.Empty;
                if (file != _loadedFrom) Load(file);
                return _sites;
            }
        }

        internal static List<SPListTemplate> Templates { get { Sites(); return _templates; } }

        internal static SPSite FindSite(string url)
        {
            SPSite site = Sites().Where(s => UrlStarts(url, s.Url)).OrderBy(s => s.Url.Length).LastOrDefault();
            if (site == null) throw new FileNotFoundException("No site collection at " + url);
            return site;
        }

        /// <summary>True when url is prefix itself or a path below it, ignoring case.</summary>
        internal static bool UrlStarts(string url, string prefix)
        {
            url = url.Trim().TrimEnd('/');
            return url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (url.Length == prefix.Length || url[prefix.Length] == '/');
        }

        internal static T Find<T>(IEnumerable<T> items, Func<T, string> name, string wanted)
        {
            foreach (T item in items)
                if (string.Equals(name(item), wanted, StringComparison.OrdinalIgnoreCase)) return item;
            throw new ArgumentException("Nothing named " + wanted + " was found.");
        }

        private static void Load(string file)
        {
            _sites = new List<SPSite>();
            _templates = new List<SPListTemplate>();
            _loadedFrom = file;
            if (file.Length == 0) return;
            XElement farm = XDocument.Load(file).Root;
            foreach (XElement e in farm.Elements("listTemplate"))
                _templates.Add(new SPListTemplate((int)e.Attribute("type"), new Guid((string)e.Attribute("featureId"))));
            foreach (XElement e in farm.Elements("site"))
            {
                SPSite site = SPSite.Create((string)e.Attribute("url"));
                foreach (XElement u in e.Elements("user")) site._users.Add((string)u.Attribute("login"), (string)u.Attribute("name") ?? (string)u.Attribute("login"));
                foreach (XElement g in e.Elements("group"))
                {
                    site._groups.Add((string)g.Attribute("name"), null, null, (string)g.Attribute("description") ?? string.Empty);
                    SPGroup group = site._groups[(string)g.Attribute("name")];
                    Apply(group, g, "name");
                    foreach (XElement m in g.Elements("member")) group.AddUser(site._users[(string)m.Attribute("login")]);
                }
                foreach (XElement l in e.Elements("pageLayout")) site._layouts.Add(new PageLayout((string)l.Attribute("name")));
                site._rootWeb = LoadWeb(site, null, e.Element("web"));
                _sites.Add(site);
            }
        }

        private static SPWeb LoadWeb(SPSite site, SPWeb parent, XElement e)
        {
            SPWeb web = new SPWeb(site, parent, (string)e.Attribute("name") ?? string.Empty);
            Apply(web, e, "name", "unique");
            if (e.Elements("roleDefinition").Any() && parent != null) web._ownDefinitions = new List<SPRoleDefinition>();
            foreach (XElement d in e.Elements("roleDefinition"))
            {
                SPRoleDefinition definition = new SPRoleDefinition();
                Apply(definition, d, "permissions");
                definition.BasePermissions = (SPBasePermissions)Enum.Parse(typeof(SPBasePermissions), (string)d.Attribute("permissions") ?? "EmptyMask", true);
                web.RoleDefinitions.Add(definition);
            }
            if ((bool?)e.Attribute("unique") == true) web.BreakRoleInheritance(false);
            AddAssignments(web.RoleAssignments, web, e);
            foreach (XElement f in e.Elements("field")) AddField(web.Fields, web, f);
            foreach (XElement c in e.Elements("contentType"))
            {
                string parentName = (string)c.Attribute("parent");
                SPContentType parentType = parentName == null ? null : FindContentType(web, parentName);
                SPContentType contentType = web.ContentTypes.Add(new SPContentType(parentType, web.ContentTypes, (string)c.Attribute("name")));
                Apply(contentType, c, "name", "parent");
                foreach (XElement r in c.Elements("fieldRef")) contentType.FieldLinks.Add(new SPFieldLink(web.Fields[(string)r.Attribute("name")]));
            }
            foreach (XElement l in e.Elements("list")) LoadList(web, l);
            AddEventReceivers(web.EventReceivers, e);
            foreach (XElement f in e.Elements("feature"))
            {
                Administration.SPFeatureDefinition definition = new Administration.SPFeatureDefinition();
                Apply(definition, f);
                web.Features.Items.Add(new SPFeature(definition));
            }
            foreach (XElement f in e.Elements("file"))
            {
                SPFile file = new SPFile((string)f.Attribute("name"), (string)f.Attribute("title") ?? string.Empty, SPFileLevel.Published);
                Apply(file, f, "name");
                web.Files.Items.Add(file);
            }
            foreach (XElement n in e.Elements("quickLaunch").Elements("node")) AddNode(web.Navigation.QuickLaunch, n);
            foreach (XElement n in e.Elements("topNav").Elements("node")) AddNode(web.Navigation.TopNavigationBar, n);
            foreach (XElement w in e.Elements("web")) LoadWeb(site, web, w);
            return web;
        }

        private static void LoadList(SPWeb web, XElement e)
        {
            int type = (int?)e.Attribute("template") ?? 100;
            SPListTemplate template = _templates.FirstOrDefault(t => (int)t.Type == type);
            Guid id = web.Lists.Add((string)e.Attribute("title"), (string)e.Attribute("description") ?? string.Empty, (string)e.Attribute("url"),
                (template == null ? Guid.Empty : template.FeatureId).ToString(), type, null);
            SPList list = web.Lists[id];
            Apply(list, e, "url", "template", "unique");
            foreach (XElement f in e.Elements("field")) AddField(list.Fields, web, f);
            foreach (XElement c in e.Elements("contentType"))
                list.ContentTypes.Add(new SPContentType(FindContentType(web, (string)c.Attribute("name")), list.ContentTypes, (string)c.Attribute("name")));
            foreach (XElement v in e.Elements("view"))
            {
                string title = (string)v.Attribute("title");
                SPView view = list.Views.Items.FirstOrDefault(x => x.Title == title)
                    ?? list.Views.Add(title, new StringCollection(), string.Empty, 30, true, false,
                        (SPViewCollection.SPViewType)Enum.Parse(typeof(SPViewCollection.SPViewType), (string)v.Attribute("type") ?? "Html", true), false);
                Apply(view, v, "title", "type");
                foreach (XElement r in v.Elements("fieldRef")) view.ViewFields.Add((string)r.Attribute("name"));
            }
            if ((bool?)e.Attribute("unique") == true) list.BreakRoleInheritance(false);
            AddAssignments(list.RoleAssignments, web, e);
            AddEventReceivers(list.EventReceivers, e);
            foreach (XElement w in e.Elements("workflow"))
            {
                Workflow.SPWorkflowAssociation association = new Workflow.SPWorkflowAssociation((string)w.Attribute("name"));
                Apply(association, w, "name");
                list.WorkflowAssociations.Items.Add(association);
            }
            foreach (XElement i in e.Elements("item")) list.Items.Items.Add(new SPListItem(null));
            foreach (XElement p in e.Elements("page"))
            {
                string layoutName = (string)p.Attribute("layout");
                PublishingPage page = PublishingWeb.GetPublishingWeb(web).GetPublishingPages().Add((string)p.Attribute("url"), web.Site._layouts.FirstOrDefault(l => l.Name == layoutName));
                Apply(page, p, "url", "layout");
                page.Update();
                page.ListItem.File.Level = SPFileLevel.Published;
                foreach (XElement w in p.Elements())
                {
                    WebPart part = w.Name == "image" ? (WebPart)new ImageWebPart() : new ContentEditorWebPart { Content = new XmlDocument().CreateElement("Content") };
                    if (part is ContentEditorWebPart) ((ContentEditorWebPart)part).Content.InnerText = w.Value;
                    Apply(part, w);
                    page.ListItem.File._webParts.Add(part);
                }
            }
        }

        private static SPContentType FindContentType(SPWeb web, string name)
        {
            for (SPWeb w = web; w != null; w = w._parent)
            {
                SPContentType contentType = w.ContentTypes.Items.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (contentType != null) return contentType;
            }
            throw new ArgumentException("No content type " + name);
        }

        private static void AddField(SPFieldCollection fields, SPWeb web, XElement e)
        {
            SPFieldType type = (SPFieldType)Enum.Parse(typeof(SPFieldType), (string)e.Attribute("type") ?? "Text", true);
            SPField field = fields[fields.Add((string)e.Attribute("title"), type, (bool?)e.Attribute("required") ?? false)];
            Apply(field, e, "title", "type", "required", "lookupList");
            if (e.Attribute("lookupList") != null) ((SPFieldLookup)field).LookupList = web.Lists[(string)e.Attribute("lookupList")].ID.ToString();
        }

        private static void AddAssignments(SPRoleAssignmentCollection assignments, SPWeb web, XElement e)
        {
            foreach (XElement a in e.Elements("roleAssignment"))
            {
                string member = (string)a.Attribute("member");
                SPPrincipal principal = web.SiteGroups.Items.FirstOrDefault(g => string.Equals(g.Name, member, StringComparison.OrdinalIgnoreCase)) ?? (SPPrincipal)web.SiteUsers[member];
                SPRoleAssignment assignment = new SPRoleAssignment(principal);
                foreach (string role in ((string)a.Attribute("roles")).Split(','))
                    assignment.RoleDefinitionBindings.Add(web.RoleDefinitions[role.Trim()]);
                assignments.Add(assignment);
            }
        }

        private static void AddEventReceivers(SPEventReceiverDefinitionCollection receivers, XElement e)
        {
            foreach (XElement r in e.Elements("eventReceiver"))
            {
                receivers.Add((SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), (string)r.Attribute("type"), true), (string)r.Attribute("assembly"), (string)r.Attribute("class"));
                Apply(receivers[receivers.Count - 1], r, "type", "assembly", "class");
            }
        }

        private static void AddNode(SPNavigationNodeCollection nodes, XElement e)
        {
            SPNavigationNode node = nodes.AddAsLast(new SPNavigationNode((string)e.Attribute("title"), (string)e.Attribute("url"), (bool?)e.Attribute("external") ?? false));
            foreach (XAttribute a in e.Attributes().Where(a => a.Name != "title" && a.Name != "url" && a.Name != "external"))
                node.Properties[char.ToUpperInvariant(a.Name.LocalName[0]) + a.Name.LocalName.Substring(1)] = a.Value;
            foreach (XElement child in e.Elements("node")) AddNode(node.Children, child);
        }

        /// <summary>Sets each attribute, but the skipped ones, on the property of the same name.</summary>
        private static void Apply(object target, XElement e, params string[] skip)
        {
            foreach (XAttribute a in e.Attributes().Where(a => !skip.Contains(a.Name.LocalName)))
            {
                PropertyInfo property = target.GetType().GetProperty(a.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || property.GetSetMethod(true) == null) throw new XmlException(string.Format("{0} has no property {1}", e.Name, a.Name));
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = type.IsEnum ? Enum.Parse(type, a.Value, true)
                    : type == typeof(Guid) ? new Guid(a.Value)
                    : type == typeof(Version) ? new Version(a.Value)
                    : Convert.ChangeType(a.Value, type, System.Globalization.CultureInfo.InvariantCulture);
                property.GetSetMethod(true).Invoke(target, new[] { value });
            }
        }
    }
}
