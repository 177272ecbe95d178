using System;
using System.IO;
using System.Reflection;
using Xunit;

// Runs the program's own Main by reflection, with stdout and stderr captured. The tests share
// the console and the program's static table, so they stay in this one class and run in turn.
public class BootstrapTests {
    static readonly Type Program = Assembly.Load("BRIVIRENScriptOnlyBootstrapR12").GetType("BRIVIRENScriptOnlyBootstrapR12", true);

    static int Run(out string stdout, out string stderr, params string[] args) {
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        StringWriter o = new StringWriter(), e = new StringWriter();
        Console.SetOut(o);
        Console.SetError(e);
        try {
            return (int)Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        } finally {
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

    [Fact]
    public void SelfTestWithExtraArgumentPrintsNotice() {
        Assert.Equal(3, Run(out string stdout, out string stderr, "--self-test", "--extra"));
        Assert.Contains("INICIAR-INSTALACAO.cmd", stderr);
        Assert.Equal("", stdout);
    }
}
