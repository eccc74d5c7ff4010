/*
 * Holds feature settings as public fields: a Global block with id, title, description, scope and
 * hidden flag, plus an optional receiver array.
 */
using System;


namespace RENLAVO.SharePoint.RADStudio.ManifestGenerator.BAL.Persistence
{
    public class FeatureProperties
    {
        public FeatureProperties.Global _Global = new FeatureProperties.Global();
        /// <summary>
        /// Starts null rather than empty, so callers must check before iterating.
        /// </summary>
        public FeatureProperties.Receiver[] _Receivers = null;        

        public class Global
        {
            /// <summary>
            /// Each new instance gets a fresh Guid, so ids differ between instances.
            /// </summary>
            public Guid FeatureId = Guid.NewGuid();
            public string Title = string.Empty;
            public string Description = string.Empty;
            public string Scope = string.Empty;
            public string Hidden = string.Empty;
        }

        public class Receiver
        {
            private Guid ListTemplateId = Guid.NewGuid();
            public string ReceiverName = string.Empty;
            public string ReceiverType = string.Empty;
            public int SequenceNumber = 0;
            public string AssemblyFullName = string.Empty;
            public string ClassName = string.Empty;
        }
    }
}
