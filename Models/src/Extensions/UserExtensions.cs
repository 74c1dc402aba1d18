/*
 * Builds display strings from a user's full name, split on single spaces, with fallbacks for a
 * null or empty name.
 */
namespace Extensions
{
    using Models.Interfaces;
    using System;

    public static class UserExtensions
    {
        public static string Initials(this IUser user)
        {
            // Takes the first letter of the first and the last space-separated parts: "ada m
            // lovelace" gives "AL", "Cher" gives "C", " Bob" gives "B" because the empty first
            // part is skipped, and an empty name gives "?".
            string initials = string.Empty;
            if (user.Fullname != null && user.Fullname.Length > 0)
            {
                String[] initialParts = user.Fullname.Split(' ');
                if (initialParts.Length > 0 && !String.IsNullOrEmpty(initialParts[0]))
                {
                    initials = initialParts[0].Substring(0, 1);
                }
                if (initialParts.Length > 1 && !String.IsNullOrEmpty(initialParts[initialParts.Length -1]))
                {
                    initials += initialParts[initialParts.Length -1].Substring(0, 1);
                }
            }

            if (initials.Length == 0)
            {
                initials = "?";
            }

            return initials.ToUpper();
        }

        public static string DisplayName(this IUser user)
        {
            // A full name of spaces only counts as set and is returned unchanged.
            if (user.Fullname != null && user.Fullname != String.Empty)
            {
                return user.Fullname;
            } else
            {
                return "An Unknown User";
            }
        }

        public static string ShortDisplayName(this IUser user)
        {
            // A name that starts with a space gives an empty first name rather than null, and that
            // empty string is returned as is.
            if (user.FirstName() != null)
            {
                return user.FirstName();
            } else
            {
                return "An Unknown User";
            }
        }
        public static string FirstName(this IUser user)
        {
            // Returns the text before the first space, so "Ada Lovelace" gives "Ada"; the result
            // is null only for a null or empty full name.
            if (user.Fullname != null && user.Fullname != String.Empty)
            {
                String[] names = user.Fullname.Split(' ');
                if (names.Length > 0)
                {
                    return names[0];
                }
            }
            return null;
        }
    }
}
