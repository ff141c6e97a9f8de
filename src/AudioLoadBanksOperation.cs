/*
 * Loads several banks in parallel by giving the base class one AudioLoadBankOperation at a time.
 * Bank names are copied up front and counted into m_ProgressTotal, and GetNext then consumes them
 * from the front of the list.
 */
using EvdeMex.App.ReversiD.Assets;
using System.Collections.Generic;

public class AudioLoadBanksOperation : ParallelOperation
{
    public AudioLoadBanksOperation(IEnumerable<string> bankNames)
        : base(4)
    {
        m_BankNames       = new List<string>();
        m_ProgressTotal   = 0;

        foreach (var bankName in bankNames)
        {
            m_BankNames.Add(bankName);
            m_ProgressTotal++;
        }
    }

    protected override AssetAsyncOperation GetNext(out int rate)
    {
        rate = 1;
        AudioLoadBankOperation operation = null;
        // i never advances because RemoveAt shifts the next name down to index 0. Null names are
        // dropped and add 1 to m_Completed. An empty list returns null. An operation that is
        // started is reported with rate 2.
        for (int i = 0; i < m_BankNames.Count;)
        {
            var bankName = m_BankNames[i];
            m_BankNames.RemoveAt(i);
            if (bankName == null)
            {
                m_Completed += rate;
                continue;
            }
            operation = AudioManager.LoadBankAsync(bankName);
            rate++;
            break;
        }

        return operation;
    }

   private List<string> m_BankNames;
}
