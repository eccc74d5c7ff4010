/*
 * Reads a SharePoint group's settings into public fields and writes edited values back. Load must
 * run first, because it keeps the live group that Update later changes, and LoadProperties fills
 * the fields from that group. Update takes another GroupProperties carrying the wanted values,
 * copies each one that differs onto the live group, then saves the group.
 */
using Microsoft.SharePoint;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class GroupProperties
    {
        public bool AllowMembersEditMembership = false;
        public bool AllowRequestToJoinLeave = false;
        public bool AutoAcceptRequestToJoinLeave = false;
        public string Description = string.Empty;
        public int ID = 0;
        public string Name = string.Empty;
        public string RequestToJoinLeaveEmailSetting = string.Empty;


        #region IPropertySheet Members
        private SPGroup _currentGroup = null;

        public GroupProperties()
        {
        }

        public GroupProperties(SPGroup group)
        {
            Load(group);
        }

        public void Load(SPGroup group)
        {
            _currentGroup = group;
            LoadProperties(group);
        }

        public void LoadProperties(SPGroup group)
        {
            AllowMembersEditMembership = group.AllowMembersEditMembership;
            AllowRequestToJoinLeave = group.AllowRequestToJoinLeave;
            AutoAcceptRequestToJoinLeave = group.AutoAcceptRequestToJoinLeave;
            Description = group.Description;
            Name = group.Name;
            RequestToJoinLeaveEmailSetting = group.RequestToJoinLeaveEmailSetting;
        }
        /// <summary>
        /// Throws when no group has been loaded, since _currentGroup is only set by Load.
        /// </summary>
        public void Update(GroupProperties properties)
        {
            UpdateProperties(properties);
        }

        private void UpdateProperties(GroupProperties properties)
        {
            // Each setting is assigned only when it differs from the live group's value, so
            // unchanged settings are not written. The comparison is against the group as it is
            // now, not as it was when loaded.
            if (_currentGroup.AllowMembersEditMembership != properties.AllowMembersEditMembership)
                _currentGroup.AllowMembersEditMembership = properties.AllowMembersEditMembership;

            if (_currentGroup.AllowRequestToJoinLeave != properties.AllowRequestToJoinLeave)
                _currentGroup.AllowRequestToJoinLeave = properties.AllowRequestToJoinLeave;

            if(_currentGroup.AutoAcceptRequestToJoinLeave != properties.AutoAcceptRequestToJoinLeave)
                _currentGroup.AutoAcceptRequestToJoinLeave = properties.AutoAcceptRequestToJoinLeave;

            if (_currentGroup.Description != properties.Description)
                _currentGroup.Description = properties.Description;

            // Names are compared with ordinal string equality, so a change of letter case alone
            // counts as a difference and is written.
            if (_currentGroup.Name != properties.Name)
                _currentGroup.Name = properties.Name;

            if (_currentGroup.RequestToJoinLeaveEmailSetting != properties.RequestToJoinLeaveEmailSetting)
                _currentGroup.RequestToJoinLeaveEmailSetting = properties.RequestToJoinLeaveEmailSetting;

            // The group is saved even when no setting differed.
            _currentGroup.Update();
        }
        #endregion IPropertySheet Members

    }
}
