/*
 * Grants a set amount of one currency when bought, and reports itself as never bought so it can be
 * bought again. After granting and running the base purchase step, it shows a localized
 * confirmation for flowers or diamonds. For flowers it also adds to a stored flower total and then
 * logs app info.
 */
using UnityEngine;

public class CurrencyPurchase : Purchase
{
    public int offeredQuantity;
    public ECurrency offeredCurrency;

    public override string Description
    {
        get
        {
            // The "%objectif" placeholder becomes the formatted offered quantity.
            return base.Description.Replace("%objectif", TextFormatter.FormatNumber(offeredQuantity));
        }
    }

    public override bool Bought
    {
        get
        {   //Les pièces doivent pouvoir être achetées plusieurs fois
            return false;
        }
    }

    protected override void OnBuy()
    {
        GlobalConfig.Instance.GiveCurrency(offeredQuantity, offeredCurrency);
        base.OnBuy();

        if (offeredCurrency == ECurrency.flower)
        {
            DisplayMessageAction.DisplayMessage(Localization.Localize("info_buyflower_desc").Replace("%nbflower", offeredQuantity.ToString()));
            //Analytics app info
            int totalFlowersBought = GlobalConfig.GetTotalFlowersBought();
            // For example, a stored total of 100 plus 50 offered gives 150.
            GlobalConfig.SetTotalFlowersBought(totalFlowersBought + offeredQuantity);
            AnalyticsMgr.LogAppInfo();
        }
        else if (offeredCurrency == ECurrency.diamond)
        {
            DisplayMessageAction.DisplayMessage(Localization.Localize("info_buydiamond_desc").Replace("%nbdiamond", offeredQuantity.ToString()));
        }
    }

    public override void Restore()
    {
        //Les pièces ne peuvent pas être restaurées
    }
}
