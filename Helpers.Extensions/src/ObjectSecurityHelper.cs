namespace Helpers.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Security.AccessControl;

	/// <summary>
	/// This class contains extension methods for the <see cref="ObjectSecurity" /> class.
	/// </summary>
	public static class ObjectSecurityHelper
	{
		/// <summary>
		/// Canonicalizes the specified object security.
		/// </summary>
		/// <param name="objectSecurity">The object security.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="objectSecurity"/> cannot be <see langword="null" />.
		/// </exception>
		public static void Canonicalize(this ObjectSecurity objectSecurity)
		{
			if (objectSecurity == null)
			{
				throw new ArgumentNullException("objectSecurity");
			}

			////checks to see if the object is already canonical
			if (objectSecurity.AreAccessRulesCanonical)
			{
				return;
			}

			////grab the object to modify.
			RawSecurityDescriptor securityDescriptor = new RawSecurityDescriptor(objectSecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access));

			////grab the ACL to modify.
			List<GenericAce> denyExplicitAces = new List<GenericAce>();
			List<GenericAce> denyInheritedAces = new List<GenericAce>();
			List<GenericAce> inheritedAces = new List<GenericAce>();
			List<GenericAce> accessExplicitAces = new List<GenericAce>();
			List<GenericAce> accessInheritedAces = new List<GenericAce>();

			AceEnumerator ae = securityDescriptor.DiscretionaryAcl.GetEnumerator();
			while (ae.MoveNext())
			{
				////the actual object, not a clone; object ACEs are not CommonAce, so no cast is made.
				GenericAce ace = ae.Current;

				// Inherited ACEs go in one bucket, whatever their type, and keep their relative
				// order at the end of the list.
				if ((ace.AceFlags & AceFlags.Inherited) == AceFlags.Inherited)
				{
					inheritedAces.Add(ace);
					continue;
				}

				switch (ace.AceType)
				{
					case AceType.AccessAllowed:
						{
							accessExplicitAces.Add(ace);
						}

						break;
					case AceType.AccessDenied:
						{
							denyExplicitAces.Add(ace);
						}

						break;
					case AceType.AccessAllowedObject:
						{
							accessInheritedAces.Add(ace);
						}

						break;
					case AceType.AccessDeniedObject:
						{
							denyInheritedAces.Add(ace);
						}

						break;
				}
			}

			// aceIndex counts inserted ACEs so the total can be compared with the original count.
			int aceIndex = 0;
			RawAcl newDacl = new RawAcl(securityDescriptor.DiscretionaryAcl.Revision, securityDescriptor.DiscretionaryAcl.Count);

			////the canonical order is:
			////Access-denied ACEs that apply to the object itself
			denyExplicitAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			////Access-denied ACEs that apply to sub-objects
			denyInheritedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			////Access-allowed ACEs that apply to the object itself
			accessExplicitAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			////Access-allowed ACEs that apply to sub-objects
			accessInheritedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			////Any ACEs that are listed with the inherited ACE flag
			inheritedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));

			// An ACE type that no case above matches is not inserted; the counts then differ and
			// the object is left unchanged rather than losing entries.
			if (aceIndex != securityDescriptor.DiscretionaryAcl.Count)
			{
				return;
			}

			securityDescriptor.DiscretionaryAcl = newDacl;
			// The new order is only written to the in-memory object; the caller must still persist
			// it to the secured resource.
			objectSecurity.SetSecurityDescriptorSddlForm(securityDescriptor.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
		}
	}
}
