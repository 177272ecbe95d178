/*
 * Runs the program's Main by reflection with the console redirected, and checks the exit codes and
 * output of the self-test. The shipped hash table is expected to reject the bundle. After the
 * table is overwritten with hashes of the embedded resources, the bundle is expected to verify,
 * and removing one entry makes it fail again. An extra argument is expected to give exit code 3
 * and a notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Xunit;

// Runs the program's own Main by reflection, with stdout and stderr captured. The tests share
// the console and the program's static table, so they stay in this one class and run in turn.
public class BootstrapTests {
    /// <summary>
    /// Passing true to GetType makes a missing type throw when the class is initialized, rather
    /// than leaving the field null.
    /// </summary>
    static readonly Type Program = Assembly.Load("BRIVIRENScriptOnlyBootstrapR12").GetType("BRIVIRENScriptOnlyBootstrapR12", true);

    static int Run(out string stdout, out string stderr, params string[] args) {
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        StringWriter o = new StringWriter(), e = new StringWriter();
        Console.SetOut(o);
        Console.SetError(e);
        try {
            // The args array is wrapped in an object[] so that it reaches Main as its single
            // string[] parameter.
            return (int)Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        } finally {
            // The finally block restores the console and fills both out values, even when Main
            // throws.
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
            stdout = o.ToString();
            stderr = e.ToString();
        }
    }

    [Fact]
    public void SelfTestOnShippedBundleIsInvalid() {
        Assert.Equal(1, Run(out string stdout, out string stderr, "--self-test"));
        Assert.StartsWith("BUNDLE_INVALID", stderr);
        Assert.Equal("", stdout);
    }

    // Only here is the table pinned to the embedded placeholders, to reach the verified outcome.
    [Fact]
    public void SelfTestVerifiesBundleMatchingTableAndRejectsShortTable() {
        var table = (Dictionary<string, string>)Program.GetField("Hashes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var saved = new Dictionary<string, string>(table);
        try {
            foreach (string key in saved.Keys) {
                // Each hash is written as lowercase hex with the dashes removed, so the bytes 0xAB
                // 0x01 become "ab01".
                using (Stream s = Program.Assembly.GetManifestResourceStream("BRIVIREN." + key))
                using (SHA256 sha = SHA256.Create())
                    table[key] = BitConverter.ToString(sha.ComputeHash(s)).Replace("-", "").ToLowerInvariant();
            }
            Assert.Equal(0, Run(out string stdout, out string stderr, "--self-test"));
            Assert.Equal("BUNDLE_VERIFIED 19 resources" + Environment.NewLine, stdout);

            table.Remove("manifest.json");
            Assert.Equal(1, Run(out stdout, out stderr, "--self-test"));
            Assert.StartsWith("BUNDLE_INVALID", stderr);
        } finally {
            // The same dictionary instance is refilled, not replaced, because the program reads
            // this exact object through its static field.
            table.Clear();
            foreach (var kv in saved) table.Add(kv.Key, kv.Value);
        }
    }

    [Fact]
    public void SelfTestWithExtraArgumentPrintsNotice() {
        Assert.Equal(3, Run(out string stdout, out string stderr, "--self-test", "--extra"));
        Assert.Contains("INICIAR-INSTALACAO.cmd", stderr);
        Assert.Equal("", stdout);
    }
}
