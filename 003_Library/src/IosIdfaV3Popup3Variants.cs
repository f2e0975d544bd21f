/// <summary>
/// The explainer popups of IDFA variants 2, 3 and 4. They behave as variant 1's third popup and
/// read their own text sets, which IosIdfaV3.RuntimeText keys by popup type.
/// </summary>
public class IosIdfaV3Var2Popup3 : IosIdfaV3Var1Popup3
{
}

public class IosIdfaV3Var3Popup1 : IosIdfaV3Var1Popup3
{
}

public class IosIdfaV3Var4Popup1 : IosIdfaV3Var1Popup3
{
}
