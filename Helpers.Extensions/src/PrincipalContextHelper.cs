using System;
using System.DirectoryServices.AccountManagement;
using Helpers;
using Helpers.Extensions;

namespace Helpers.Extensions
{
    /// <summary>
    /// Helpers for finding and creating local Windows groups through AccountManagement.
    /// </summary>
    public static class PrincipalContextHelper
    {
        /// <summary>
        /// Gets the user group principal from the provided name.
        /// </summary>
        /// <remarks>
        /// If the group is nested inside another group, you can use GetMembers with recursive = true to get all nested
        /// members regardless of how far the nesting.
        /// </remarks>
        /// <param name="name"></param>
        /// <returns>
        /// Returns the group principal from the group name or null if the group does not exist.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static GroupPrincipal FindWindowsGroupByName(this PrincipalContext context, string name)
        {
            if (context == null)
                throw new ArgumentNullException("context", "The argument passed into this method must not be null.");
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullOrEmptyException("name");

            // The returned principal is owned by the caller and is not disposed here, which is why
            // CA2000 is suppressed.
            var group = GroupPrincipal.FindByIdentity(context, IdentityType.Name, name);
            return group;
        }

        /// <summary>
        /// Gets the group principal based on the provided sid.
        /// </summary>
        /// <param name="sidValue"></param>
        /// <returns>
        /// Returns the group principal from the sid provided or null if the group/sid does not exist.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static GroupPrincipal FindGroupPrincipalBySid(this PrincipalContext context, string sidValue)
        {
            if (context == null)
                throw new ArgumentNullException("context", "The argument passed into this method must not be null.");
            if (string.IsNullOrEmpty(sidValue))
                throw new ArgumentNullOrEmptyException("sidValue");

            // The SID is given in its string form; a group that is not found gives null rather
            // than an exception.
            var group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, sidValue);
            return group;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static GroupPrincipal FindOrAddWindowsGroup(this PrincipalContext context, string name)
        {
            if (context == null)
                throw new ArgumentNullException("context", "The argument passed into this method must not be null.");
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullOrEmptyException("name");

            // Looking up first means a repeated call returns the existing group rather than
            // creating a duplicate.
            var group = FindWindowsGroupByName(context, name);
            if (group == null)
            {
                // Save writes the new group to the store behind the context; until then it exists
                // only in memory.
                group = new GroupPrincipal(context, name);
                group.Save();
            }
            return group;
        }

    }
}
