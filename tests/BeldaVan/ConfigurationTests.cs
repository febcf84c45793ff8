/*
 * Exercises the BeldaVan product model directly, with no device involved. Products are either
 * created from the TgMini platform with a firmware version and its defaults, or imported from
 * configuration text, and are then read through GetParameter. Import and export meet in the
 * round-trip test, which feeds GenerateConfiguration's text back to ImportConfiguration and
 * compares the result parameter by parameter. Each product created here gets its version set
 * before its defaults are loaded.
 */
using BeldaVan;
using BeldaVan.Models;
using Generated;
using Xunit;

namespace Customizer.Tests.BeldaVan;

public class ConfigurationTests
{
    /// <summary>
    /// A valid header for version 1.2 with no parameter lines. Tests append lines after it, which
    /// is why it ends in a newline, and InvalidConfigurationIsRefused breaks copies of it one line
    /// at a time.
    /// </summary>
    private const string Header = "format,1\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n";

    /// <summary>
    /// Sets the version first and only then loads the defaults. A refused version fails the test
    /// instead of yielding a half-built product.
    /// </summary>
    private static Product NewProduct(string version)
    {
        var product = Platform.TgMini.CreateProductInstance(ProductId.Cp500);
        Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse(version)));
        product.LoadDefaults();
        return product;
    }

    private static Product Import(string text)
    {
        // ImportConfiguration reports success through its return value and hands the product out.
        // A refused text fails the test here, so callers never receive null.
        Assert.True(Factory.ImportConfiguration(text, out var product));
        return product;
    }

    [Fact]
    public void ListsProductsAndVersions()
    {
        var products = Factory.GetProducts(Platform.TgMini).ToList();

        // The platform lists exactly two products, in this order, and each has seven versions.
        Assert.Equal(new[] { ProductId.Cp500, ProductId.PririLio200 }, products.Select(x => x.Id));
        Assert.All(products, p => Assert.Equal(7, p.AvailableVersions.Length));
        // Pre-releases are filtered out before taking the maximum, so Cp500's newest release is
        // 1.3.
        Assert.Equal("1.3", products[0].AvailableVersions.Where(v => !v.IsPreRelease).Max()!.ToString());

        // Every listed version of every product can be created with its defaults.
        foreach (var lookup in products)
        foreach (var version in lookup.AvailableVersions)
        {
            // Each version gets a fresh instance, so no state carries over from the previous
            // iteration.
            var product = lookup.Platform.CreateProductInstance(lookup.Id);
            Assert.True(product.TrySetCurrentVersion(version));
            product.LoadDefaults();
            Assert.NotEmpty(product.GetMenus());
        }
    }

    [Fact]
    public void CreatedProductLoadsDefaultsAndEngineData()
    {
        var product = NewProduct("1.3");

        // Scaled numbers come back boxed as double, text as string and raw numbers as uint.
        // Unboxing to another numeric type throws InvalidCastException.
        Assert.Equal(900d, (double)product.GetParameter("NV_RPM_IDLE").ValueScaled);
        Assert.Equal("Site 1", (string)product.GetParameter("SITE_NAME").ValueScaled);
        Assert.Equal(2200u, (uint)product.GetParameter("NV_RPM_MAX").ValueRaw);
        // The event's raw value is JSON text whose cond property holds the condition expression.
        Assert.Contains("\"cond\":\"db(100) < 20\"", (string)product.GetParameter("EVENT_LOW_OIL").ValueRaw);
        Assert.Equal("Idle speed", product.GetResource(Language.eng_US, "NV_RPM_IDLE"));
        // An unlisted version is refused with false rather than an exception.
        Assert.False(product.TrySetCurrentVersion(FirmwareVersion.Parse("9.9")));
    }

    [Fact]
    public void ImportReadsValuesBack()
    {
        // The oil pressure line (id 100) comes before the engine line (id 10): it must not be taken for it.
        var product = Import(Header + "1,100,5\n1,10,2\n1,12,1000\n3,20,text,Pump house\n");

        // Id 10 set ENGINE_TYPE to 2 even though the id 100 line came first. The Max asserted next
        // is 2600 after this import.
        Assert.Equal(2u, (uint)product.GetParameter("ENGINE_TYPE").ValueRaw);
        Assert.Equal(2600u, (uint)product.GetParameter("NV_RPM_MAX").Max!);
        Assert.Equal(1000d, (double)product.GetParameter("NV_RPM_IDLE").ValueScaled);
        // The raw 5 on the id 100 line reads back as a scaled 20.
        Assert.Equal(20d, (double)product.GetParameter("db_0100_ENGINE_OIL_PRESSURE").ValueScaled);
        Assert.Equal("Pump house", (string)product.GetParameter("SITE_NAME").ValueScaled);
    }

    [Fact]
    public void GeneratedConfigurationImportsToTheSameValues()
    {
        var product = NewProduct("1.3");
        product.GetParameter("NV_RPM_RUN").ValueScaled = 2000d;
        product.GetParameter("SITE_NAME").ValueScaled = "North, gate 2";
        product.GetParameter("ALARM_OUTPUTS").ValueRaw = 5u;
        // The delay is edited on the version's event object, and GetJsonValue then carries the
        // edit into the parameter of the same key.
        var e = product.Versions[product.CurrentVersion].Events.First(x => x.Key == "EVENT_LOW_OIL");
        e.Properties!.First(x => x.Key == "delay").ValueRaw = 30u;
        product.GetParameter("EVENT_LOW_OIL").ValueRaw = e.GetJsonValue();

        var text = product.GenerateConfiguration(product.CurrentVersion);
        var imported = Import(text);

        Assert.Equal(product.CurrentVersion, imported.CurrentVersion);
        // Runtime parameters are skipped. The rest are compared through GetRawAsString, so any
        // difference shows up as a text mismatch.
        foreach (var p in product.Versions[product.CurrentVersion].Parameters.Where(x => !x.IsRuntime))
            Assert.Equal(p.GetRawAsString(), imported.GetParameter(p.Key).GetRawAsString());
        Assert.Contains("\"delay\":30", (string)imported.GetParameter("EVENT_LOW_OIL").ValueRaw);
    }

    [Fact]
    public void ValidatorsAdjustDependentParameters()
    {
        // Idle below the new minimum is raised to it; equal PINs are pulled apart.
        var product = Import(Header + "1,11,1000\n1,12,900\n1,21,2222\n1,22,2222\n");

        // Id 11 carries 1000 and id 12, the idle, carries 900. After import the idle reads 1000,
        // the same as the id 11 value.
        Assert.Equal(1000u, (uint)product.GetParameter("NV_RPM_IDLE").ValueRaw);
        // Both PIN lines carry 2222. Only the resulting inequality is checked, not which PIN was
        // changed.
        Assert.NotEqual((uint)product.GetParameter("USER_PIN").ValueRaw, (uint)product.GetParameter("ADMIN_PIN").ValueRaw);
    }

    [Fact]
    public void ConditionalExpressionIsCleanedAgainstTheVersion()
    {
        var product = NewProduct("1.3");
        var data = product.Versions[product.CurrentVersion];
        var cond = data.Events.First(x => x.Key == "EVENT_LOW_OIL").Properties!.First(x => x.Key == "cond");

        // AND binds tighter than OR: the first disjunct holds two conjuncts, db(100) < 20 and
        // db(999) > 1, while the other two disjuncts hold one each.
        var parsed = ConditionalExpressionParser.ParseConditionalString("db(100) < 20 AND db(999) > 1 OR ev(41,1) == 1 OR db(20) == 3");
        Assert.Equal(3, parsed.DisjunctStatements.Count);
        // Variable keeps the db call text as written, even for an id the version lacks.
        Assert.Equal("db(999)", parsed.DisjunctStatements[0].ConjunctStatements[1].Variable);

        // Unknown parameter and a string parameter dropped; the event property stays.
        Assert.Equal("db(100) < 20 OR ev(41,1) == 1",
            ConditionalExpressionParser.ValidateConditionalExpression(cond, data, parsed.ToString()));
        // The validated text comes back without the outer parentheses.
        Assert.Equal("db(110) >= 90", ConditionalExpressionParser.ValidateConditionalExpression(cond, data, "(db(110) >= 90)"));
    }

    [Fact]
    public void VersionChangeIsEvaluatedAndApplied()
    {
        var product = NewProduct("1.2");
        product.GetParameter("NV_RPM_IDLE").ValueScaled = 950d;
        var target = FirmwareVersion.Parse("1.3");

        // Data classifies keys by how the move from 1.2 to 1.3 treats them: added, removed, reset
        // or unchanged.
        var data = product.EvaluateVersionChange(target, Language.eng_US).Data;

        Assert.Equal("START_ATTEMPTS", Assert.Single(data.OfType<AddedDataDifference>()).Key);
        Assert.Equal("LEGACY_HORN_MODE", Assert.Single(data.OfType<RemovedDataDifference>()).Key);
        Assert.Equal("COOLANT_SHUTDOWN_TEMP", Assert.Single(data.OfType<ResetDataDifference>()).Key);
        Assert.Contains(data, x => x.State == TransformState.Unchanged && x.Key == "NV_RPM_IDLE");

        // Applying the change keeps the edited idle of 950, sets the reset parameter to 103 and
        // removes the dropped key.
        Assert.True(product.TrySetCurrentVersion(target));
        Assert.Equal(950d, (double)product.GetParameter("NV_RPM_IDLE").ValueScaled);
        Assert.Equal(103d, (double)product.GetParameter("COOLANT_SHUTDOWN_TEMP").ValueScaled);
        Assert.False(product.TryGetParameterByKey("LEGACY_HORN_MODE", out _));
    }

    [Theory]
    [InlineData("format,x\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,2\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,one\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,9.9\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,1.2\nplatform,Mars\nproduct,Cp500\n")]
    [InlineData("version,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    public void InvalidConfigurationIsRefused(string text)
    {
        // Each case breaks the header once: a non-numeric format, an unknown format, an unparsable
        // version, an unlisted version, an unknown platform, or no format line. Every case must
        // return false and leave product null.
        Assert.False(Factory.ImportConfiguration(text, out var product));
        Assert.Null(product);
    }
}
