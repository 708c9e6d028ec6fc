/*
 * Three classes each keep a Base64-encoded byte payload with its own order array and integer key,
 * and return the payload's decoded form through a static Data method. Data checks the read-only
 * IsPopulated flag, then hands the three stored fields to a shared static helper and returns
 * whatever that helper produces. The classes share no state with one another; each one's fields
 * are private and set once at type initialization.
 */
using System;
using UnityEngine;

#region accessory class
namespace UnityEngine.Purchasing.Security {
    /// <summary>
    /// Its fields are static, so one copy exists per application domain and Data needs no instance.
    /// </summary>
    public class AppleStoreKitTestTangle
    {
        /// <summary>
        /// Obfuscated data
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("ueBz2SSHRmh2isuY6C3NQjXpceqRlpmdxuH65/De/OGkhKWak5bAkaUXluGlF5fJNZaXlJeXlJSlmJOciXqcHe3wWxRnGOdyko/7s4dipyR+ItUUqBKo5cREUcgYMEnq/82PS1rtOcgvq8rFvsm8GUhXQr+CSrchpISlmpOWwJGemZ3G4frn8N784aSHFkMS7fgMKMsmn3UNW2N/Vhv4/FrxqfgVzKYZX6OTv4SOGNxbnWrzVdK93n7PVL6cw7kwP5yW7qekSX3G4frn8N784aWLgpinpaWhpaSkohl05E7f0Ga4jAOWwxQz0Xvg4s7GnqzZXtr7VSbKIgAvLD3I3+E+evrUMOucGC+oqFjlwk14ekBP4l0GkeGkhKWak5bAkZ+Zncbh+ufw3vzhpZ+Tnb6TlJCQkpaWpZiTnL8T3ROXwMakgqWAk5y/E90TYpiUnJSDnUbjhWdl/HlY9wzkbPUfEd2tUSgeoKemoM+CmKGlpaanoqSioKemoM+fmZ3G4frn8N784aSEpZqTlsCRnmKYlJSekJWWF5SUlSeVdalkfXz3DG4mH8AKeoi9Lcq/ROYKoNKiLtPeBi6fbTS0q130TLFdy4rgq08GTqXKpISlmpOWwJGWmZ3G4frn8N783RNimJSclIOdxuH65/De/OGlF5SepZyTlsCRk4aXwMakgqWAk5y/E0Jx7T06PfgyVE/9uPNZWryexbl2laUXlJ+XF5SUlU7qBam55ppOArOZncbh+ufw3vzhpJ6lnJOWwJGThihVQ4jVC8IsrQXi48dHPd7l+y3yEO3dW1VQh4T/mpk7upBf+u/x6rUeOWAKJZytNvvuXrPFn490HETn4/Xjosd5ajmMyJmAuh+aYBxdQr6IvxPdE2KYlJSekJWlyqSEpZqTlsBy+nWOc5j9WLD7VuOdYN+eO+/hqbelmJOcvxPdE2KYlJSUkJWWF5SapI8EFSwqcJleqS6b0fezb5G8I9yUapGRlpeXEaWDk5bAiLCUlGqRmfY+Ag++Vr9NRSd0QM+YrI768r08iIaUlGqRkKWWlJRqpZuTlsCImpRXbnPKh1SXlpSVlDaupaylmpOWwFE8niZa95puISliThHLvX7SmGR48rAsPvmm8DhNVw/t3Zp8WVSymFOYLq0F/pNRaZhwAMVYBF0vsGHNXIt5vgSQMqja");
        /// <summary>
        /// The order array, the key and the data belong together: the helper gets all three on
        /// every call, so they are replaced as a set.
        /// </summary>
        private static int[] order = new int[] { 39,2,39,22,42,25,10,41,36,37,10,24,20,21,37,30,25,34,41,22,31,33,30,36,31,31,26,37,42,32,38,38,43,39,34,39,38,43,40,42,43,41,42,43,44 };
        private static int key = 149;

        /// <summary>
        /// Callers can read this flag before calling Data, which returns null when it is false.
        /// </summary>
        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            // The helper runs on every call; nothing here caches the result.
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
    /// <summary>
    /// Same layout as the class above, with a different payload, a 61-entry order array and key
    /// 165.
    /// </summary>
    public class AppleTangle
    {
        /// <summary>
        /// Obfuscated data
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("3IXE1tbQyMDWhcTGxsDV0cTLxsAbUdY+S3fBqm7c6pF9B5tc3VrObQ1524eQb4BwfKpzznEHgYa0UgQJ2uQNPVx0b8M5gc60dQYeQb6PZrr3wMnMxMvGwIXKy4XRzczWhcbA1+x90zqWscAE0jFsiKempKWkBiekycCF7MvGi5SDlYGjpvChrra45NWJhcbA19HMw8zGxNHAhdXKyczG3K2Oo6SgoKKnpLO7zdHR1dafiorSbLzXUPircNr6PleAph/wKuj4qFQq1iTFY77+rIo3F13h7VXFnTuwUJaT/5XHlK6VrKOm8KGjtqfw9pS2uiAmIL48mOKSVww+5SuJcRQ1t32FysOF0c3AhdHNwMuFxNXVyczGxKOm8LirobOhsY51zOIx06xbUc4og5WBo6bwoa62uOTV1cnAhebA19GPI+0jUqikpKCgpZXHlK6VrKOm8JUnoR6VJ6YGBaanpKenpKeVqKOsqjiYVo7sjb9tW2sQHKt8+7lzbpi6NH674vVOoEj73CGITpMH8unwScvBhcbKy8HM0czKy9aFysOF0NbAipUkZqOtjqOkoKCip6eVJBO/JBaYg8KFL5bPUqgnantOBopc9s/+wYvlA1Li6Nqt+5W6o6bwuIahvZWz0czDzMbE0cCFx9yFxMvchdXE19EnpKWjrI8j7SNSxsGgpJUkV5WPo8fJwIXW0cTLwcTXwYXRwNfI1oXE1cnAhffKytGF5uSVu7KolZOVkZeoo6yPI+0jUqikpKCgpaYnpKSl+d+VJ6TTlaujpvC4qqSkWqGhpqekhcTLwYXGwNfRzMPMxsTRzMrLhdXVycCF5sDX0czDzMbE0czKy4Xk0HyT2mQi8HwCPByX5159cNQ72wT3hebklSekh5Woo6yPI+0jUqikpKQlsY51zOIx06xbUc4oi+UDUuLo2szDzMbE0czKy4Xk0NHNytfM0dyUoknYnCYu9oV2nWEUGj/qr85ajlmVtKOm8KGvtq/k1dXJwIXsy8aLlBSV/Un/oZcpzRYquHvA1lrC+8AZkJeUkZWWk/+yqJaQlZeVnJeUkZXXxMbRzMbAhdbRxNHAyMDL0daLlRCfCFGqq6U3rhSEs4vRcJmofsezo5Wqo6bwuLakpFqhoJWmpKRalbjg27rpzvUz5Cxh0ceutSbkIpYvJDA736kB4i7+cbOSlm5hquhrscx0s5Wxo6bwoaa2qOTV1cnAhffKytGt+5UnpLSjpvC4haEnpK2VJ6ShldHNytfM0dyUs5Wxo6bwoaa2qOTVwZCGsO6w/LgWMVJTOTtq9R9k/fWgpaYnpKqllSekr6cnpKSlQTQMrKGjtqfw9pS2lbSjpvChr7av5NXVZcaW0lKfoonzTn+qhKt/H9a86hD8AqCs2bLl87S70XYSLoae4gZwytLSi8TV1cnAi8bKyIrE1dXJwMbELrwse1zuyVCiDoeVp029m131rHYOBtQ34vbwZAqK5BZdXkbVaEMG6RK+GDbngbePYqq4E+g5+8Zt7iWywiqtEYVSbgmJhcrVE5qklSkS5mqBR050EtV6quBEgm9UyN1IQhCyspM86YjdEkgpPnlW0j5X03fSlepk9Q8vcH9BWXWsopIV0NCE");
        private static int[] order = new int[] { 40,50,54,17,38,27,17,44,35,19,55,35,49,41,30,55,50,40,22,55,43,37,56,31,39,34,42,40,47,47,45,38,58,41,58,35,51,55,42,44,46,42,47,58,56,49,47,47,58,49,54,57,52,57,54,56,59,59,59,59,60 };
        private static int key = 165;

        public static readonly bool IsPopulated = true;

        /// <summary>
        /// Returns null only if IsPopulated is false; otherwise it returns the helper's result for
        /// this class's own fields.
        /// </summary>
        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }

    /// <summary>
    /// Follows the same pattern again with a shorter payload and a 15-entry order array.
    /// </summary>
    public class GooglePlayTangle
    {
        /// <summary>
        /// Obfuscated data
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("nVWT2x6h7fSOyXddHckj4DzJNnLvXd7979LZ1vVZl1ko0t7e3trf3PI/lVCnkIqHJ4PRgEmI7FP66M5wbiXM8LNZzcEscfTYwMX85AIQhP5d3tDf713e1d1d3t7fQ0zDOX8OJ69doQ3dMUUFfZJ8En+gsAsKgK7c50OIUhyql0dcg3J+ZxpY4TKMKPFCspWDQ/iUq8fZ1xlytgQCwWxQgn8RNv3NNROzMorNmIx0PISPw6/OIwdNd7FsTZmOzO2ogsmqXTYXv+E9jU/TLN/lbK3Cc9fr7+3dw6/w80vNLltyocUvg8vp0c/6nyrvFYB3+kXf1RnheXlKAqYanvSTEFKRX341i7qpya4/4Tn4PHEFqajPxydz69DmtU43D13tLN3c3t/e");
        private static int[] order = new int[] { 11,11,5,4,11,8,6,7,9,10,10,13,13,13,14 };
        /// <summary>
        /// Passed to the helper together with this class's own order array and payload.
        /// </summary>
        private static int key = 223;

        public static readonly bool IsPopulated = true;

        /// <summary>
        /// Check for null before use, as with the other Data methods, because the IsPopulated guard
        /// permits it.
        /// </summary>
        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
#endregion
