/*
 * Serializes one object and can write the result to a file, in a form that can run on a worker
 * thread while another thread polls it. DoWork stores the text in the volatile Serialized field
 * and writes it through WriteToFite when saving was requested. It sets the volatile IsComp flag in
 * its finally block, so a waiting caller stops waiting even after an exception or an empty result.
 */
using System;
using System.IO;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// シリアライズを非同期にするためのワーカー
    /// </summary>
    public class SerializeWorker
    {
        /// <summary>
        /// 処理が終了したかどうか。
        /// </summary>
        public volatile bool IsComp;

        /// <summary>
        /// シリアライズされた文字列
        /// </summary>
        public volatile string Serialized;

        /// <summary>
        /// 歴史。今回は、スナップショット
        /// </summary>
        private readonly object _history;

        /// <summary>
        /// パス
        /// </summary>
        private string _path;

        /// <summary>
        /// 保存するかどうか
        /// </summary>
        private bool _alsoSave;

        /// <summary>
        /// ワーカーのコンストラクタ
        /// </summary>
        /// <param name="history">歴史。今回指定しているのは、スナップショット</param>
        /// <param name="path">パス</param>
        /// <param name="alsoSave">保存するかどうか</param>
        public SerializeWorker(object history, string path, bool alsoSave)
        {
            _history = history;
            _path = path;
            _alsoSave = alsoSave;
        }

        /// <summary>
        /// ワーカーのジョブをDo
        /// WriteToFileは、キューで処理を多重にされると面倒になるので、書込処理はここで終わらしてしまう
        /// 呼び出し側は、WaitWorkerというコルーチンで、当該DoWorkが終わるまで待つ感じにする
        /// </summary>
        public void DoWork()
        {
            try
            {
                Serialized = _history.Serialize();
                // A null or empty result writes nothing, and Serialized stays as that result.
                if (string.IsNullOrEmpty(Serialized))
                    return;
                if (_alsoSave)
                    WriteToFite(_path, Serialized);
            }
            catch (Exception)
            {
                // Any exception ends the work quietly. Serialized may already hold text even
                // though the write failed.
                return;
            }
            finally
            {
                // IsComp is set on every path out of DoWork, which is what ends the caller's wait
                // loop.
                IsComp = true;
            }
        }

        /// <summary>
        /// ワーカーの内容をファイルに書き込む
        /// </summary>
        /// <param name="filePath">内容を書き込むパス</param>
        /// <param name="content">書き込む内容</param>
        public void WriteToFite(string filePath, string content)
        {
            // Creates the folder for the user first, because OpenWrite fails if the directory is
            // missing.
            string dirName = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);
            // The old file is deleted because OpenWrite does not truncate, and a shorter new text
            // would otherwise leave old bytes at the end.
            if (File.Exists(filePath))
                File.Delete(filePath);
            using (FileStream fs = File.OpenWrite(filePath))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    try
                    {
                        //書き込み
                        sw.Write(content);
                    }
                    catch (Exception)
                    {
                        // If the write fails, the partly written file is deleted so a broken
                        // snapshot is not loaded later.
                        if (File.Exists(filePath))
                            File.Delete(filePath);
                    }
                }
            }
        }
    }
}
