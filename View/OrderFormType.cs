namespace Framework
{
    /// <summary>
    /// The order_form table's OrderFormType values that MainPanel's mail red dot counts: the kinds
    /// MailPanel lists (3 and 4).
    /// </summary>
    public enum OrderFormType
    {
        ORDER_FORM_PRODUCT_PAY_GOLD = 3,
        ORDER_FORM_Partner_PRODUCT_PAY_GOLD = 4,
    }

    /// <summary>
    /// The order_form table's State: 2 is received (MailPanel shows MailPanel_02 for it).
    /// </summary>
    public enum OrderFormState
    {
        ORDER_FORM_COMPLETE = 2,
    }
}
