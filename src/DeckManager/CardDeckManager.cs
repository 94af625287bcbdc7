using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the rows of the DeckData CSV. Row 0 is the header, so lookups and writes start at row 1.
/// </summary>
public class CardDeckManager : MonoBehaviour
{
    /// <summary>
    /// /*  デッキデータの各要素の配列
    /// deckdata[0]     :   deckID
    /// deckdata[1]     :   cardID
    /// deckdata[2]     :   cardID枚数records
    /// ・・・
    /// */
    public  List<string[]>  deckDatas   =   new List<string[]>();

    private TextAsset       csvFile;    // CSVファイル

    /// <summary>
    /// csvに書き込む。
    /// </summary>
    /// <param name="vs"></param>
    private    void    writeCSV( List<string[]> vs )
    {
        // vs[0] is skipped and the header is rewritten as the single field "deckID", so any header
        // vs carried is replaced.
        StreamWriter    swLocal =   new StreamWriter( Application.dataPath + "/Resources/DeckData.csv", false, Encoding.GetEncoding( "UTF-8" ));
        swLocal.WriteLine( "deckID" );  // 先頭行にフィールドを作る。

        for (int i = 1; i < vs.Count; i++)
        {
            string  sLine   =   string.Empty;

            // 各行の要素をつなげる
            for ( int j = 0; j < vs[i].Length;  j++ )
            {
                // Fields are joined with bare commas and no quoting, so a field that contains a
                // comma splits in two on the next read.
                sLine   +=  vs[i][j];

                //  配列の最大-1になるまで","を書き込む。
                if ( j != vs[i].Length - 1 ) sLine   +=  ",";
            }
            swLocal.WriteLine( sLine );
        }
        swLocal.Flush();
        swLocal.Close();
    }

    /// <summary>
    /// Each call appends to deckDatas without clearing it, so reading twice doubles every row.
    /// </summary>
    private    void    readCSV()
    {
        // CSVファイルのファイル名を指定する
        csvFile     =   Resources.Load( "DeckData" ) as TextAsset;
        StringReader    sr  =   new StringReader( csvFile.text );

        while (sr.Peek() != -1)
        {
            // CSVファイルの内容を一行ずつ読み込む
            string  line    =   sr.ReadLine();

            // 読み込んだ行をカンマで分割してリストに追加する
            deckDatas.Add( line.Split( ',' ));
        }
    }

    /// <summary>
    /// id に存在する行番号を返す。
    /// 行番号とは、2次元リスト(deckDates)における1次元辺りの、要素の値を参照したリスト内の順番。
    /// </summary>
    /// <param name="id">スタート１</param>
    /// <returns></returns>
    private    int     getRowIndex( int id ) 
    {
        int index   =   -1;

        for (int i = 1; i < deckDatas.Count; i++)
        {
            // int.Parse throws on a row whose first field is empty or not a number. With duplicate
            // ids, the first row wins.
            if( id  ==  int.Parse( deckDatas[i][0]))
            {
                index   =   i;
                break;
            }
        }
        if (index == -1)
        {
            Debug.Log( string.Format( "ERROR | id : {0} が存在しません。", id ));
        }
        return index;
    }

    /// <summary>
    /// id に存在するデッキの、要素の配列を返す。
    /// 例：
    /// 400番目の行、cardIDのリストなら
    /// getRowIndex( id ) = 400
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string[] getDeck( int id )
    {
        int     index   =   getRowIndex( id );
        return  index   ==  -1  ?   null    :   deckDatas[index];
    }

    /// <summary>
    /// デッキリストを返す。
    /// </summary>
    /// <returns></returns>
    public  List<string[]>  getDecks()
    {
        // Returns the live list, so a caller's edits change deckDatas itself.
        return deckDatas;
    }

    /// <summary>
    /// デッキリストを上書きし、csvに書き込む。
    /// </summary>
    /// <param name="vs"></param>
    public  void    setDecks( List<string[]> vs )
    {
        // Only writes vs to disk; deckDatas is not replaced here.
        writeCSV( vs );
    }
    // Start is called before the first frame update
    void Start()
    {
        readCSV();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            setDecks( deckDatas );
        }
    }
}
