/*
 * Routes password requests by tag to whichever IPasswordSource is currently registered for it,
 * while itself implementing IPasswordSource so callers need only one object. Each tag maps to at
 * most one source, which must unregister before another can claim that tag, as ApplicationPage
 * does when navigated to and from.
 */
using Cybevel.Core.Security;
using System;
using System.Collections.Generic;
using System.Security;

namespace CableAssembly.Passwords
{
    public class PasswordSourceManager : IPasswordSource
    {
        private readonly Dictionary<string, IPasswordSource> passwordSourceMap;

        public PasswordSourceManager()
        {
            passwordSourceMap = new Dictionary<string, IPasswordSource>();
        }

        public void Register(IPasswordSource passwordSource, string tag)
        {
            // A second Register for the same tag throws, even from the same source, so Register
            // and Unregister calls for a tag must alternate.
            if (passwordSourceMap.ContainsKey(tag))
                throw new ArgumentException("Password source already registered for tag " + tag + ". Only one password source may be registered at a time for a given tag.");
            passwordSourceMap.Add(tag, passwordSource);
        }

        public void Unregister(IPasswordSource passwordSource, string tag)
        {
            if (!passwordSourceMap.ContainsKey(tag))
                throw new ArgumentException("No password source registered for tag " + tag + ".");
            // Reference comparison: only the instance that registered a tag may remove it.
            if (passwordSourceMap[tag] != passwordSource)
                throw new ArgumentException("The password source does not match the registered password source for tag " + tag + ".");
            passwordSourceMap.Remove(tag);
        }

        public SecureString GetPassword(string tag)
        {
            if (tag == null)
                throw new ArgumentNullException("Password manager password tag cannot be null.");
            if (!passwordSourceMap.ContainsKey(tag))
                throw new ArgumentException("No password source with tag " + tag + ".");
            // Forwards the tag so the source can reject tags it does not own.
            return passwordSourceMap[tag].GetPassword(tag);
        }

        public void ClearPassword(string tag)
        {
            if (tag == null)
                throw new ArgumentNullException("Password manager password tag cannot be null.");
            if (!passwordSourceMap.ContainsKey(tag))
                throw new ArgumentException("No password source with tag " + tag + ".");
            passwordSourceMap[tag].ClearPassword(tag);
        }
    }
}
