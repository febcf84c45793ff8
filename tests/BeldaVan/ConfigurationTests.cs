/*
 * Imports configuration text through Factory.ImportConfiguration and checks the product it
 * returns. Accepted values are read back by parameter name, and validators adjust dependent
 * parameters during the import. Malformed or unknown headers and records make the import fail with
 * no product. Every accepted text here starts with the four Header lines.
 */
using BeldaVan;
using Generated;
using Xunit;

namespace Customizer.Tests.BeldaVan;

public class ConfigurationTests
{
    private const string Header = "format,1\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n";

    /// <summary>
    /// Fails the test at once if the import is refused, so each caller gets a product it can read.
    /// </summary>
    private static Product Import(string text)
    {
        Assert.True(Factory.ImportConfiguration(text, out var product));
        return product;
    }

    [Fact]
    public void ImportReadsValuesBack()
    {
        // The oil pressure line (id 100) comes before the engine line (id 10): it must not be taken for it.
        var product = Import(Header + "1,100,5\n1,10,2\n1,12,1000\n3,20,text,Pump house\n");

        Assert.Equal(2u, (uint)product.GetParameter("ENGINE_TYPE").ValueRaw);
        // This checks a bound, not a value: after this import NV_RPM_MAX allows at most 2600.
        Assert.Equal(2600u, (uint)product.GetParameter("NV_RPM_MAX").Max!);
        Assert.Equal(1000d, (double)product.GetParameter("NV_RPM_IDLE").ValueScaled);
        Assert.Equal(20d, (double)product.GetParameter("db_0100_ENGINE_OIL_PRESSURE").ValueScaled);
        Assert.Equal("Pump house", (string)product.GetParameter("SITE_NAME").ValueScaled);
    }

    [Fact]
    public void ValidatorsAdjustDependentParameters()
    {
        // Idle below the new minimum is raised to it; equal PINs are pulled apart.
        var product = Import(Header + "1,11,1000\n1,12,900\n1,21,2222\n1,22,2222\n");

        Assert.Equal(1000u, (uint)product.GetParameter("NV_RPM_IDLE").ValueRaw);
        // Both PINs are 2222 in the file. Only that they now differ is checked, not which one was
        // moved.
        Assert.NotEqual((uint)product.GetParameter("USER_PIN").ValueRaw, (uint)product.GetParameter("ADMIN_PIN").ValueRaw);
    }

    [Theory]
    [InlineData("format,x\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,2\nversion,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,one\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,9.9\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData("format,1\nversion,1.2\nplatform,Mars\nproduct,Cp500\n")]
    [InlineData("version,1.2\nplatform,TgMini\nproduct,Cp500\n")]
    [InlineData(Header + "Number,10,2\n")]
    [InlineData(Header + "1,ten,2\n")]
    public void InvalidConfigurationIsRefused(string text)
    {
        Assert.False(Factory.ImportConfiguration(text, out var product));
        // A refused import hands back no product at all, not a partly filled one.
        Assert.Null(product);
    }
}
