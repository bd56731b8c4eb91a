/*
 * Checks the form of an e-mail address for the account forms: one '@', a local part and a domain
 * with at least one dot, no spaces. A check that runs longer than a quarter second counts as
 * invalid.
 */
using System;
using System.Text.RegularExpressions;

public class RegexUtilities {

	public bool IsValidEmail(string email) {
		if (string.IsNullOrEmpty(email))
			return false;

		try {
			return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
		}
		catch (RegexMatchTimeoutException) {
			return false;
		}
	}
}
