/*
 * Plain data holder filled by its constructor in argument order; its label joins price and
 * currency.
 */
using UnityEngine;

public class ProductToBuy
{
    public string name;
    public string identifier;
    public string price;
    public string currency;
    public int value;

    public ProductToBuy(string n, string i, string p, string c, int v)
    {
        
        name = n;
        identifier = i;
        price = p;
        currency = c;
        value = v;
    }

    public string getLabel()
    {
        
        // Price "1.99" and currency "EUR" give "1.99 EUR".
        return price + " " + currency;
    }
}
