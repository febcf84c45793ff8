/*
 * Turns a line-based text configuration into a fully initialised Product, and exposes product
 * creation and listing through Resources. ImportConfiguration reads the header lines keyed by
 * their first comma field (format, version, platform, product) and keeps every other line as
 * parameter data. Once the header is complete it creates the product, sets its version and loads
 * defaults. It then applies the engine dropdown parameter, and after that the remaining lines by
 * parameter id, before calling FinishInit. A bad header, type or id makes it return false with a
 * null product, while most values that fail to parse or validate are skipped and keep their
 * defaults.
 */
using Generated;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BeldaVan
{
    public static class Factory
    {
        /// <summary>
        /// Extension form of Resources.CreateProduct; the returned product has no configuration
        /// applied.
        /// </summary>
        public static Product CreateProductInstance(this Platform platform, ProductId id)
        {
            return Resources.CreateProduct(platform, id);
        }

        /// <summary>
        /// Returns true only for format 1 with all four header values present; on every false path
        /// product is set to null before returning.
        /// </summary>
        public static bool ImportConfiguration(string content, out Product product)
        {
            // Receives the scaled result of each event property's dynamic validation; declared
            // once and reused across every line and property.
            object value = null;

            // Mixed CR, LF and CRLF endings are all accepted, and RemoveEmptyEntries drops blank
            // lines so they never reach the default branch.
            string[] lines = content.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // -1 marks the format as missing; the check after the loop requires format >= 0.
            int format = -1;
            FirmwareVersion config_version = null;
            Platform? platform = null;
            ProductId? productId = null;
            string productIdString = string.Empty;
            List<string> configData = new List<string>();
            // Header keywords may appear anywhere in the file, and a repeated keyword overwrites
            // the earlier value.
            foreach (var line in lines)
            {
                string[] split = line.Split(',');

                // Matching is exact and case sensitive on the first field, so a line like "
                // format,1" is treated as parameter data.
                switch (split[0])
                {
                    case "format":
                        if (!int.TryParse(split[1], out format))
                        {
                            product = null;
                            return false;
                        }
                        break;
                    case "version":
                        if (!FirmwareVersion.TryParse(split[1], out config_version))
                        {
                            product = null;
                            return false;
                        }
                        break;
                    case "platform":
                        if (!Enum.TryParse(split[1], out Platform p))
                        {
                            product = null;
                            return false;
                        }
                        platform = p;
                        break;
                    case "product":
                        // "0" is excluded explicitly because Enum.TryParse also accepts numeric
                        // strings. Unparseable or zero product values are kept as text for the
                        // fallback below.
                        if (split[1].Trim() != "0" && Enum.TryParse(split[1], out ProductId pi))
                        {
                            productId = pi;
                        }
                        else
                        {
                            productIdString = split[1].Trim();
                            productId = null;
                        }
                        break;
                    default:
                        configData.Add(line);
                        break;
                }
            }

            // A file that names product 0 on the TgMini platform with a version of 1.0 or lower is
            // treated as Cp500. For example, "platform,TgMini", "version,0.9" and "product,0"
            // resolve to Cp500.
            if (productId == null && platform != null && config_version != null && !string.IsNullOrWhiteSpace(productIdString) && int.TryParse(productIdString, out int i) && i == 0 && platform == Platform.TgMini && config_version <= FirmwareVersion.Parse("1.0", true) )
            {
                productId = ProductId.Cp500;
            }

            if (format >= 0 && config_version != null && platform != null && productId != null)
            {
                // Only format 1 is understood; any other non-negative format returns false.
                switch (format)
                {
                    case 1:
                        {
                            product = Resources.CreateProduct(platform.Value, productId.Value);
                            // If the product rejects the file's version, the import fails instead
                            // of falling back to another version.
                            if (!product.TrySetCurrentVersion(config_version))
                            {
                                product = null;
                                return false;
                            }

                            // Defaults are loaded first, so parameters missing from the file keep
                            // default values and lines in the file overwrite them.
                            product.LoadDefaultsInternal(product.CurrentVersion);

                            // The first parameter shown as an engine dropdown is handled before
                            // all other lines. This way LoadEngineDataPatchesOnly runs with the
                            // chosen engine value before anything else is applied.
                            Parameter tapParameter = product.Versions[product.CurrentVersion].Parameters.FirstOrDefault(x => x?.DisplayType?.Type == ViewType.EngineDropdown);

                            if (tapParameter != null)
                            {
                                // The prefix is the numeric parameter type, the id and a trailing
                                // comma; the comma stops id 4 from also matching a line for id 42.
                                string lookupString = $"{(int)tapParameter.Type},{tapParameter.Id},";

                                string tapConfig = configData.FirstOrDefault(x => x.StartsWith(lookupString), string.Empty);

                                if (!string.IsNullOrWhiteSpace(tapConfig))
                                {
                                    // Removed so the general loop below does not apply this line a
                                    // second time.
                                    configData.Remove(tapConfig);
                                    // Split into at most three fields so the value field stays
                                    // whole. Unlike most other lines, a value here that is not a
                                    // uint or fails validation aborts the whole import.
                                    string[] options = tapConfig.Split(',', 3);

                                    if (!uint.TryParse(options[2], out uint id))
                                    {
                                        product = null;
                                        return false;
                                    }
                                    if (tapParameter.ValidateRaw(product.Versions[product.CurrentVersion], id, out double scaled))
                                    {
                                        tapParameter.ValueScaled = scaled;
                                    }
                                    else
                                    {
                                        product = null;
                                        return false;
                                    }

                                    product.LoadEngineDataPatchesOnly();
                                }
                            }

    
                            // Each remaining line starts with a ParameterType name or number; an
                            // unrecognised type aborts the import.
                            foreach (var line in configData)
                            {
                                string[] options = line.Split(',', 2);
                                if (!Enum.TryParse(options[0], out ParameterType type))
                                {
                                    product = null;
                                    return false;
                                }
                                switch (type)
                                {
                                    case ParameterType.Bool:
                                    case ParameterType.Int:
                                        {
                                            // The rest of the line is "id,value"; only the first
                                            // comma is split, so the value may contain commas.
                                            options = options[1].Split(',', 2);
                                            if (!int.TryParse(options[0], out int id))
                                            {
                                                product = null;
                                                return false;
                                            }
                                            string val = options[1];
                                            // Lines whose id the product does not know are skipped
                                            // silently.
                                            if (product.TryGetParameterById(id, out var param))
                                            {
                                                // The parameter's own type decides the parsing, not
                                                // the type field of the line. Int values must parse
                                                // as uint, so negatives are dropped, and other types
                                                // such as Bool are parsed as double.
                                                switch (param.Type)
                                                {
                                                    case ParameterType.Int:
                                                        if (uint.TryParse(val, out uint u) && param.ValidateRaw(product.Versions[product.CurrentVersion], u, out var scaledI))
                                                        {
                                                            param.ValueScaled = scaledI;
                                                        }
                                                        break;
                                                    default:
                                                        {
                                                            if (double.TryParse(val, out double d) && param.ValidateRaw(product.Versions[product.CurrentVersion], d, out var scaledD))
                                                            {
                                                                param.ValueScaled = scaledD;
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        break;

                                    case ParameterType.String:
                                    case ParameterType.CborRadioMsg:
                                    case ParameterType.Event:
                                    default:
                                        {
                                            // The rest is "id,subtype,value"; limiting the split
                                            // to three keeps commas inside serialized JSON or CBOR
                                            // text intact.
                                            options = options[1].Split(',', 3);

                                            if (!int.TryParse(options[0], out int id))
                                            {
                                                product = null;
                                                return false;
                                            }
                                            string subtype = options[1];
                                            string serialized = options[2];

                                            if (product.TryGetParameterById(id, out var param))
                                            {
                                                string deserialized = string.Empty;
                                                if (param.IsCbor)
                                                {
                                                    int maxSize = param.MaxSize;
                                                    // The text is counted as two characters per byte.
                                                    // For example, with maxSize 4 a 10-character value
                                                    // is 5 bytes and is skipped; continue moves to the
                                                    // next line of the file.
                                                    if (serialized.Length / 2 > maxSize )
                                                    {
                                                        Debug.WriteLine($"Ignoring cbor value for param {id}: too large");
                                                        continue;
                                                    }
                                                    // An empty CBOR value is not converted and goes to
                                                    // validation as an empty string.
                                                    if (!string.IsNullOrWhiteSpace(serialized))
                                                    {
                                                        try
                                                        {
                                                            deserialized = Utility.ConvertCborToJson(serialized);
                                                        }
                                                        catch
                                                        {
                                                            Debug.WriteLine($"Ignoring cbor value for param {id}: not valid cbor");
                                                            continue;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    deserialized = serialized;
                                                }

                                                // If validation fails, the parameter keeps the
                                                // default loaded earlier.
                                                if (param.ValidateRaw(product.Versions[product.CurrentVersion], deserialized, out var scaled))
                                                {
                                                    param.ValueScaled = scaled;
                                                    switch (param.Type)
                                                    {
                                                        case ParameterType.Event:
                                                            // The event is matched to the parameter by Key;
                                                            // First throws if no event has that key.
                                                            Event? e = product.Versions[product.CurrentVersion].Events.First(x => x.Key == param.Key);
                                                            e.SetJsonValue(scaled);

                                                            foreach (EventProperty action in e.Properties)
                                                            {
                                                                // Each property is validated again after the event
                                                                // JSON is loaded. String properties first go through
                                                                // action-edit checks and conditional-expression
                                                                // validation, and an invalid property is reset to
                                                                // its default instead of failing the import.
                                                                dynamic v = action.ValueRaw;

                                                                if (action.Type == ParameterType.String)
                                                                {
                                                                    v = action.ValidateActionEdit(product, product.CurrentVersion, (string)v);
                                                                    v = ConditionalExpressionParser.ValidateConditionalExpression(action, product.Versions[product.CurrentVersion], (string)v);
                                                                }

                                                                if (action.ValidateRawDynamic(product.Versions[product.CurrentVersion], v, out value))
                                                                {
                                                                    action.ValueScaled = value;
                                                                }
                                                                else
                                                                {
                                                                    action.SetDefault();
                                                                }
                                                            }

                                                            // The parameter value is replaced with the event
                                                            // re-serialized after its properties were corrected,
                                                            // so both hold the same content.
                                                            string val = e.GetJsonValue();

                                                            param.ValueScaled = val;
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                }
                            }

                            // Runs only after defaults, the engine patch and every file line have
                            // been applied.
                            product.FinishInit(product.CurrentVersion);
                        }
                        break;

                    default:
                        product = null;
                        return false;
                }
            }
            else
            {
                product = null;
                return false;
            }

            return true;
        }

        public static IEnumerable<IProduct> GetProducts()
        {
            // Returns every product known to Resources, without filtering.
            return Resources.GetProducts();
        }

        public static IEnumerable<IProduct> GetProducts(Platform platform)
        {
            // Filtered lazily by platform, so the Where runs only when the result is enumerated.
            return Resources.GetProducts().Where(x => x.Platform == platform);
        }
    }
}
