/*
 * Holds one experiment definition: weighted variants, a version, per-platform switches and the
 * variant this user got. Experiment is filled from a JSON object by initWithExp or from a
 * ';'-separated string by Decode, and written back the same two ways by toJson and Encode. Variant
 * supplies the matching per-variant pieces. allocateVariant draws a variant by cumulative
 * probability and sends a tracking counter, and assignVariant sets one directly. isAvailable,
 * getChosenVariant and allocateVariant all go through the same platform check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class Variant
{
    /// <summary>
    /// Joins encoded variants inside an Experiment string, so it must not contain '|' or ';', which
    /// split a variant and an experiment.
    /// </summary>
    public const string DELIMITER_FOR_VARIANTS = "[@]";

    /// <summary>
    /// A variant number, not text: DecodeGameExpData sets it to the variant's position in the
    /// probability list, and allocateVariant stores it as chosenVariant.
    /// </summary>
    private int name = 0;
    /// <summary>
    /// Weight in allocateVariant's cumulative draw; when the weights total less than 1, the rest of
    /// the draw falls to variant 0.
    /// </summary>
    private float prob = 0f;

    public int Name
    {
        get { return name; }
    }

    public float Prob
    {
        get { return prob; }
    }

    public void init(JSONObject obj)
    {
        name = (int) obj.GetField("name").i;
        prob = obj.GetField("prob").n;
    }
    public JSONObject toJson()
    {
        JSONObject variantObj = new JSONObject();
        variantObj.AddField("name", name);
        variantObj.AddField("prob", prob);
        return variantObj;
    }
    /// <summary>
    /// Produces 'name|prob', e.g. '1|0.5'. prob is written in the current culture, which Decode
    /// also parses with, so both ends need the same culture.
    /// </summary>
    public string Encode()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append(name.ToString());
        sb.Append("|");
        sb.Append(prob.ToString());

        return sb.ToString();
    }

    /// <summary>
    /// A part that fails to parse leaves 0 rather than throwing, but a string without '|' throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static Variant Decode(string data)
    {
        string[] data_components = data.Split('|');

        Variant variant = new Variant();
        int.TryParse(data_components[0], out variant.name);
        float.TryParse(data_components[1], out variant.prob);

        return variant;
    }

    public static List<string> Serialise(List<Variant> variants)
    {
        List<string> result = new List<string>();
        foreach (var obj in variants)
        {
            result.Add(obj.Encode());
        }
        return result;
    }

    public static List<Variant> Deserialise(List<string> variantList)
    {
        List<Variant> result = new List<Variant>();
        foreach (var obj in variantList)
        {
            result.Add(Decode(obj));
        }
        return result;
    }
}

public class Experiment
{
    // Variant values of the onboarding experiments and runtimes: 0 off, 1 on.
    public enum HowToPlayV4 { Disabled, Enabled }
    public enum PickOpponents { Disabled, Enabled }
    public enum NextGameAutoPopup { Disabled }

    private string expName = "";

    private int version = 0;

    /// <summary>
    /// Passed unchanged to allocation tracking; -1 until initWithExp or Decode sets it.
    /// </summary>
    private int gaDim = -1;
    private int chosenVariant = 0;
    /// <summary>
    /// 1 enables the experiment on that platform; any other value makes checkAllowed refuse, unless
    /// version is negative.
    /// </summary>
    private int iosSwitch = 1;
    private int androidSwitch = 1;

    private List<Variant> variants = null;

    public Experiment()
    {
        expName = "";
        version = 0;
        gaDim = -1;
        chosenVariant = 0;
        iosSwitch = 1;
        androidSwitch = 1;
        variants = new List<Variant>();
    }

    public string ExpName
    {
        get { return expName; }
        set { expName = value; }
    }

    public int Version
    {
        get { return version; }
        set { version = value; }
    }

    public int GaDim
    {
        get { return gaDim; }
        set { gaDim = value; }
    }

    public int IosSwitch
    {
        get { return iosSwitch; }
        set { iosSwitch = value; }
    }

    public int AndroidSwitch
    {
        get { return androidSwitch; }
        set { androidSwitch = value; }
    }

    public int ChosenVariant
    {
        get { return chosenVariant; }
        set { chosenVariant = value; }
    }

    public bool isAvailable()
    {
        return checkAllowed();
    }

    /// <summary>
    /// A negative version, as the wrapper's built-in experiments use (-2, -1), bypasses both
    /// switches. Otherwise only the running platform's switch counts, so in the editor or on other
    /// platforms the result is true. Example: androidSwitch 0 on an Android device gives false.
    /// </summary>
    private bool checkAllowed()
    {
        bool allowed = true;

        if (version < 0)
        {
            return true;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (androidSwitch != 1)
            {
                allowed = false;
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (iosSwitch != 1)
            {
                allowed = false;
            }
        }
        return allowed;
    }

    /// <summary>
    /// expName, version, variant and gaDim must be present; when absent, chosenVariant defaults to
    /// 0 and each switch to 1. The variant list is rebuilt, not appended to.
    /// </summary>
    public void initWithExp(JSONObject experimentJson)
    {
        this.expName = experimentJson.GetField("expName").str;
        this.version = (int)experimentJson.GetField("version").i;

        this.variants = new List<Variant>();
        List<JSONObject> var = experimentJson.GetField("variant").list;
        for (int i = 0; i < var.Count; i++)
        {
            Variant tempVar = new Variant();
            tempVar.init(var[i]);
            variants.Add(tempVar);
        }

        this.chosenVariant = 0;
        if (experimentJson.HasField("chosenVariant"))
        {
            this.chosenVariant = (int)experimentJson.GetField("chosenVariant").i;
        }
        this.gaDim = (int)experimentJson.GetField("gaDim").i;
        if (experimentJson.HasField("androidSwitch"))
        {
            this.androidSwitch = (int)experimentJson.GetField("androidSwitch").i;
        }
        else
        {
            this.androidSwitch = 1;
        }
        if (experimentJson.HasField("iosSwitch"))
        {
            this.iosSwitch = (int)experimentJson.GetField("iosSwitch").i;
        }
        else
        {
            this.iosSwitch = 1;
        }
    }

    /// <summary>
    /// Returns 0, the control variant, while the platform check fails, without clearing the stored
    /// choice, so turning the switch back on restores it.
    /// </summary>
    public int getChosenVariant()
    {
        if (!checkAllowed())
        {
            return 0;
        }
        if (this.chosenVariant == 0)
        {
            return 0;
        }
        return this.chosenVariant;
    }

    public JSONObject toJson()
    {
        JSONObject result = new JSONObject();

        result.AddField("expName", expName);
        result.AddField("version", version);

        // The variants become a JSON array under 'variant', the shape initWithExp reads, so toJson
        // output can be fed back to initWithExp.
        JSONObject[] temp_arr = new JSONObject[variants.Count];
        for (int i = 0; i < variants.Count; i++)
        {
            temp_arr[i] = variants[i].toJson();
        }
        JSONObject variantList = new JSONObject(temp_arr);
        result.AddField("variant", variantList);

        result.AddField("chosenVariant", chosenVariant);
        result.AddField("gaDim", gaDim);
        result.AddField("androidSwitch", androidSwitch);
        result.AddField("iosSwitch", iosSwitch);

        return result;
    }

    /// <summary>
    /// Fields go out in the fixed order Decode reads by index:
    /// name;version;variants;chosenVariant;gaDim;androidSwitch;iosSwitch. A ';' inside expName
    /// would shift every later field.
    /// </summary>
    public string Encode()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append(expName); sb.Append(";");
        sb.Append(version.ToString()); sb.Append(";");
        string variantAsString = PSUtil.ConvertStringListToString(Variant.Serialise(this.variants), Variant.DELIMITER_FOR_VARIANTS);
        sb.Append(variantAsString); sb.Append(";");
        sb.Append(chosenVariant.ToString()); sb.Append(";");
        sb.Append(gaDim.ToString()); sb.Append(";");
        sb.Append(androidSwitch.ToString()); sb.Append(";");
        sb.Append(iosSwitch.ToString());

        return sb.ToString();
    }

    /// <summary>
    /// An integer part that fails to parse becomes 0. For a switch, that blocks the experiment on
    /// its platform. Fewer than seven parts throws IndexOutOfRangeException.
    /// </summary>
    public static Experiment Decode(string data)
    {
        string[] data_components = data.Split(';');

        Experiment exp = new Experiment();
        exp.expName = data_components[0];
        int.TryParse(data_components[1], out exp.version);
        exp.variants = Variant.Deserialise(PSUtil.ConvertStringToStringList(data_components[2], Variant.DELIMITER_FOR_VARIANTS));
        int.TryParse(data_components[3], out exp.chosenVariant);
        int.TryParse(data_components[4], out exp.gaDim);
        int.TryParse(data_components[5], out exp.androidSwitch);
        int.TryParse(data_components[6], out exp.iosSwitch);

        return exp;
    }

    /// <summary>
    /// Walks the variants, adding probabilities until the running sum exceeds the random draw.
    /// Example: with probs [0.5,0.5] and a draw of 0.7, the first sum 0.5 is not above 0.7, and the
    /// second reaches 1.0, so the variant Name 1 is chosen and tracked as 'var1'. If the platform
    /// check fails, it returns 0 and changes nothing.
    /// </summary>
    public int allocateVariant()
    {
        bool allowed = checkAllowed();
        if (!allowed)
        {
            return 0;
        }
        float probSum = 0;

        int i = 0;
        float random = (float)PSUtil.randomObj.NextDouble();

        for (; i < variants.Count; i++)
        {
            probSum = probSum + variants[i].Prob;
            if (random < probSum)
            {
                break;
            }
        }

        // The loop ran off the end because the draw was at or above the total weight, e.g. 0.995
        // against [0,0.01,0.98], so variant 0 is used.
        if (i == variants.Count)
        {
            chosenVariant = 0;
        }
        else
        {
            chosenVariant = variants[i].Name;
        }

        string varName = "control";

        // Numbers 0 to 8 become the tracking labels 'control' and 'var1' to 'var8'; anything else
        // is tracked as 'default'. TrackExpAllocation uses the same table.
        switch (chosenVariant)
        {
            case 0: varName = "control"; break;
            case 1: varName = "var1"; break;
            case 2: varName = "var2"; break;
            case 3: varName = "var3"; break;
            case 4: varName = "var4"; break;
            case 5: varName = "var5"; break;
            case 6: varName = "var6"; break;
            case 7: varName = "var7"; break;
            case 8: varName = "var8"; break;
            default: varName = "default"; break;
        }

        Track.TrackCounter("experiment", expName, version.ToString(), varName);

        return chosenVariant;
    }

    /// <summary>
    /// Stores the value with no platform or range check and returns it, so a caller can assign and
    /// read in one step.
    /// </summary>
    public int assignVariant(int variant)
    {
        this.chosenVariant = variant;
        return variant;
    }
}
