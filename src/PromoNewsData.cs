/*
 * Type and amount of a used promotion, the payload NewsItem prints for PromoUse entries.
 */
using System;

public class PromoNewsData
{
    public PromoType    Type;
    public int          Amount;
}
