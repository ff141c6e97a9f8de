/*
 * Records diagnostic check points by code in one static list and reduces them to a set of flags.
 * SetPoint appends one record per call, and DiagnosticCodeNumber folds the records into the flags
 * that end up set. HasError compares that result with the union of every DiagnosticCode value.
 * Initialize clears all records and is also run by the static constructor, so the list exists
 * before first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Utils
{
    public class DiagnosticUtils
    {
        static List<DiagnosticDataObject> diagnosticList;

        // 何色（==初期化コードを含め起動時）から呼んでも良いように静的コンストラクタに記載しておく
        static DiagnosticUtils()
        {
            Initialize();
        }

        public static void Initialize()
        {
            diagnosticList = new List<DiagnosticDataObject>();
        }

        /// <summary>
        /// 仮診断流す用ポイント
        /// </summary>
        public static void SetPoint(DiagnosticCode code, bool result = true, bool once = false)
        {
            // A repeated point for a code is stored as failed unless once is true.
            if (diagnosticList.Any(item => item.Code == code) && !once)
            {
                result = false;
            }

            // Number is the count of earlier records with the same code, so the first record for a
            // code gets 0.
            diagnosticList.Add(new DiagnosticDataObject(diagnosticList.FindAll(e => e.Code == code).Count(), code, result, once));
        }

        /// <summary>
        /// XORs the given number with the union of all codes. Passing DiagnosticCodeNumber()
        /// therefore yields exactly the flags that were not set.
        /// </summary>
        public static DiagnosticCode CheckUnusedErrorCode(int number)
        {
            //まだ使われてないデータをチェックする
            DiagnosticCode code = (DiagnosticCode)(CorrectNumber() ^ number);
            return code;
        }

        public static bool HasError()
        {
            //正しいエラーコードを常に入る
            return (CorrectNumber() != DiagnosticCodeNumber());
        }

        public static int DiagnosticCodeNumber()
        {
            return (int)DiagnosticCode();
        }

        /// <summary>
        /// For each code, its records are read in order. A passed record that is the first one, or
        /// that was not made with once, sets the flag; a failed record clears it. Calling SetPoint
        /// twice for a code without once therefore clears that code, while a repeated once point
        /// keeps it.
        /// </summary>
        private static DiagnosticCode DiagnosticCode()
        {
            DiagnosticCode diagnosticErrorCodes = 0;
            foreach(DiagnosticCode code in Enum.GetValues (typeof(DiagnosticCode)))
            {
                diagnosticList.ForEach(
                    item =>
                    {
                        if (item.Code == code)
                        {
                            if (item.Number == 0 || !item.WriteOnce)
                            {
                                if (item.Result)
                                {
                                    diagnosticErrorCodes |= code;
                                    // This return only ends the lambda for the current record;
                                    // later records for the same code are still read.
                                    return;
                                }
                            }
                            if (diagnosticErrorCodes.HasFlag(code) && !item.Result)
                            {
                                diagnosticErrorCodes &= ~code;
                            }
                        }
                    }
                );
            }
            return diagnosticErrorCodes;
        }

        // 今後、新しい初期化コードが増えていくのでPlaymakerのように診断流し忘れるようになるので予備的に作成しておく
        private static void CheckUnusedErrorCodeEnum()
        {
            DiagnosticCode diagnosticErrorCodes = 0;
            foreach (DiagnosticCode code in Enum.GetValues(typeof(DiagnosticCode)))
            {
                if (!diagnosticList.Any(item => item.Code == code))
                {
                    diagnosticErrorCodes |= code;
                }
            }
        }

        // コード値（本文）の作成
        // 理論値算出用
        private static int CorrectNumber()
        {
            // Unions every DiagnosticCode value, giving the flags that a fully passed run would
            // produce.
            DiagnosticCode code = 0;
            foreach (DiagnosticCode diagnosticCode in Enum.GetValues(typeof(DiagnosticCode)))
            {
                code |= diagnosticCode;
            }
            return (int)code;
        }
    }

    /// <summary>
    /// An immutable record of one SetPoint call; Number is its zero-based position among the
    /// records of the same code.
    /// </summary>
    internal class DiagnosticDataObject
    {
        public DiagnosticDataObject(int number, DiagnosticCode code, bool result, bool once = false)
        {
            Number = number;
            Code = code;
            Result = result;
            WriteOnce = once;

        }

        public int Number { get; private set; }
        public DiagnosticCode Code { get; private set; }
        public bool Result { get; private set; }
        public bool WriteOnce { get; private set; }
    }
}
