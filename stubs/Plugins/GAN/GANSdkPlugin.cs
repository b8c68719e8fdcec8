// Stands in for the GAN SDK's GANSdkPlugin, the rewarded-video component (com.opa.os.sdk). Its
// members carry the obfuscated names the code calls: A..I add and a..i remove the handlers of
// stopped, started, loaded, opened, closed, failed, rewarded, completed and skipped, and
// A/a(Action<string>) those of an error; A(appId) registers, A() fetches an ad, a() plays it and
// B() clears the cache. There is no SDK here, so it answers as the project's
// GANSDKPluginNotAvailable does, on a later frame: registering gives an error, fetching or
// playing gives failed. Nothing is shown and nothing is rewarded.
using System;
using System.Collections;
using UnityEngine;

public class GANSdkPlugin : MonoBehaviour
{
    private const string NotAvailable = "GAN SDK not available";

    private Action stopped;
    private Action started;
    private Action loaded;
    private Action opened;
    private Action closed;
    private Action failed;
    private Action<string> error;
    private Action rewarded;
    private Action completed;
    private Action skipped;

    public void A(Action handler) { stopped += handler; }
    public void a(Action handler) { stopped -= handler; }
    public void B(Action handler) { started += handler; }
    public void b(Action handler) { started -= handler; }
    public void C(Action handler) { loaded += handler; }
    public void c(Action handler) { loaded -= handler; }
    public void D(Action handler) { opened += handler; }
    public void d(Action handler) { opened -= handler; }
    public void E(Action handler) { closed += handler; }
    public void e(Action handler) { closed -= handler; }
    public void F(Action handler) { failed += handler; }
    public void f(Action handler) { failed -= handler; }
    public void A(Action<string> handler) { error += handler; }
    public void a(Action<string> handler) { error -= handler; }
    public void G(Action handler) { rewarded += handler; }
    public void g(Action handler) { rewarded -= handler; }
    public void H(Action handler) { completed += handler; }
    public void h(Action handler) { completed -= handler; }
    public void I(Action handler) { skipped += handler; }
    public void i(Action handler) { skipped -= handler; }

    /// <summary>Registers with the publisher id.</summary>
    public void A(string appId)
    {
        StartCoroutine(Later(() => { if (error != null) error(NotAvailable); }));
    }

    /// <summary>Fetches an ad.</summary>
    public void A()
    {
        StartCoroutine(Later(() => { if (failed != null) failed(); }));
    }

    /// <summary>Plays the fetched ad.</summary>
    public void a()
    {
        StartCoroutine(Later(() => { if (failed != null) failed(); }));
    }

    /// <summary>Clears the fetched ads.</summary>
    public void B()
    {
    }

    private static IEnumerator Later(Action answer)
    {
        yield return null;
        answer();
    }
}
