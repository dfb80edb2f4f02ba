/*
 * Checks licence handling. PasswordEncryption must round-trip text with its own key and not give
 * it back under another key. LicenseInfo.Validate must refuse expired licences and those for an
 * older Rhino major version. An encrypted licence must read back with its values.
 */
using System;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Rhino;
using Xunit;

namespace RhinoTrim.Tests
{
	public class LicenseTests
	{
		/// <summary>
		/// Builds a LicenseInfo from JSON, so each test varies only the version, end date, type and
		/// level; the "O" round-trip format lets Expires parse back to the same instant.
		/// </summary>
		static LicenseManager.LicenseInfo License(int rhinoVersion, DateTime expires, int type = 1, int level = 200) =>
			new LicenseManager.LicenseInfo(JObject.FromObject(new
			{
				License_Key = "KEY-1",
				License_Type = type,
				Expires = expires.ToString("O"),
				Organization_Name = "Shop",
				OS = rhinoVersion,
				License_Level = level,
				Plan = true,
			}));

		[Fact]
		public void PasswordEncryptionRoundTripsAndRejectsAnotherKey()
		{
			var cipher = PasswordEncryption.Encrypt("licence text", "key one");
			Assert.Equal("licence text", PasswordEncryption.Decrypt(cipher, "key one"));
			// Two encryptions of the same text under the same key differ, so Encrypt does not give
			// one fixed output per text and key.
			Assert.NotEqual(cipher, PasswordEncryption.Encrypt("licence text", "key one"));

			string other;
			// A wrong key may throw CryptographicException or return other text; the throw is
			// recorded as null, and either way the result must not be the plaintext.
			try { other = PasswordEncryption.Decrypt(cipher, "key two"); }
			catch (CryptographicException) { other = null; }
			Assert.NotEqual("licence text", other);
		}

		[Fact]
		public void ValidateRefusesExpiredAndOlderRhinoLicences()
		{
			int current = RhinoApp.Version.Major;

			Assert.True(License(current, DateTime.Now.AddDays(30)).Validate(out var message));
			// A valid licence leaves the message empty, not null.
			Assert.Equal("", message);

			Assert.False(License(current, DateTime.Now.AddDays(-1)).Validate(out message));
			Assert.Contains("expired", message);

			// With the host at major version 8, a licence for version 7 is refused with a message
			// naming the Rhino version.
			Assert.False(License(current - 1, DateTime.Now.AddDays(30)).Validate(out message));
			Assert.Contains("Rhino version", message);
		}

		[Fact]
		public void EncryptedLicenceReadsBackWithItsValues()
		{
			var license = License(RhinoApp.Version.Major, DateTime.Now.AddDays(300), level: 300);
			var json = PasswordEncryption.Decrypt(license.ToEncryptedString(), "ENCRYPTION_KEY_PLACEHOLDER");
			// ToEncryptedString's output decrypts with this key into JSON that LicenseInfo reads
			// again; level 300 maps to SupportLevel.Professional.
			var copy = new LicenseManager.LicenseInfo(JObject.Parse(json));
			Assert.Equal("KEY-1", copy.LicenseKey);
			Assert.Equal(LicenseManager.SupportLevel.Professional, copy.Level);
			Assert.True(copy.Validate(out _));
			// The offline copy lasts ten days, whatever the licence's own end date.
			Assert.True(copy.Expires < DateTime.Now.AddDays(11));
		}
	}
}
