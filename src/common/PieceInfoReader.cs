/*
 * Loads character stats from the CharacterData CSV in Resources and turns one character's column
 * into a GameData.CharacterData. The sheet is stored sideways: each line is a field and each
 * column is a character, and row 0 holds the IDs that getColumnIndex searches. getCharacterData
 * reads the file on first use if csvDatas is still empty, finds the column for the id, and then
 * reads fixed rows. Rows 1–4 are base stats, two area blocks and three effect blocks come through
 * offset helpers, and row 35 holds the sprite name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class PieceInfoReader : MonoBehaviour
{
    /// <summary>
    /// /*  キャラクターデータの各要素の配列
    /// csvDatas[0]     :   ID
    /// csvDatas[1]     :   name
    /// csvDatas[2]     :   cost
    /// csvDatas[3]     :   hp
    /// csvDatas[4]     :   power
    /// csvDatas[5]     :   attack/move
    /// csvDatas[6]     :   isUnique
    /// csvDatas[7]     :   forward
    /// csvDatas[8]     :   backward
    /// csvDatas[9]     :   side
    /// csvDatas[10]    :   diagoFront
    /// csvDatas[11]    :   diagoBack
    /// csvDatas[12]    :   amount
    /// csvDatas[13]    :   isFilled
    /// csvDatas[14]    :   isStraight
    /// csvDatas[15]    :   attack/move
    /// csvDatas[16]    :   isUnique
    /// csvDatas[17]    :   forward
    /// csvDatas[18]    :   backward
    /// csvDatas[19]    :   side
    /// csvDatas[20]    :   diagoFront
    /// csvDatas[21]    :   diagoBack
    /// csvDatas[22]    :   amount
    /// csvDatas[23]    :   isFilled
    /// csvDatas[24]    :   isStraight
    /// csvDatas[25]    :   attack/move
    /// csvDatas[26]    :   isUnique
    /// csvDatas[27]    :   forward
    /// csvDatas[28]    :   backward
    /// csvDatas[29]    :   side
    /// csvDatas[30]    :   diagoFront
    /// csvDatas[31]    :   diagoBack
    /// csvDatas[32]    :   amount
    /// csvDatas[33]    :   isFilled
    /// csvDatas[34]    :   isStraight
    /// csvDatas[35]    :   画像ファイル名
    /// </summary>
    /// 
    private List<string[]>  csvDatas    =   new List<string[]>();
    /// <summary>
    /// Loaded from Resources by name, so the asset must be named CharacterData.
    /// </summary>
    private TextAsset       csvFile;    // CSVファイル

    /// <summary>
    /// const
    /// </summary> 
    enum AreaType
    {
        /// <summary>
        /// Row offsets into getAreaData: attack reads rows 6–14 and move reads rows 16–24.
        /// </summary>
        attack   =   0,
        move     =   10
    }
    enum EffectType
    {
        /// <summary>
        /// Row offsets into getEffectData, which reads rows 26+offset and 27+offset: effect1 uses
        /// rows 26/27, effect2 rows 29/30 and effect3 rows 32/33.
        /// </summary>
        effect1   =   0,
        effect2   =   3,
        effect3   =   6
    }

    private    void    readCSV()
    {
        // CSVファイルのファイル名を指定する
        csvFile     =   Resources.Load( "CharacterData" ) as TextAsset;
        // Lines are split on every comma with no quoting, so a cell can't contain a comma.
        StringReader    sr  =   new StringReader( csvFile.text );

        while (sr.Peek() != -1)
        {
            // CSVファイルの内容を一行ずつ読み込む
            string  line    =   sr.ReadLine();

            // 読み込んだ行をカンマで分割してリストに追加する
            csvDatas.Add( line.Split( ',' ));
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Appends to csvDatas; lookups read only the leading rows.
        readCSV();
    }

    /// <summary>
    /// id に存在する列番号を返す。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private    int     getColumnIndex( int id )
    {
        int index   =   -1;

        // Starts at column 1, so column 0 is never treated as an ID. int.Parse runs on each cell
        // it visits until a match is found.
        for (int i = 1; i < csvDatas[0].Length; i++)
        {
            if( id  ==  int.Parse( csvDatas[0][i]))
            {
                index   =   i;
                break;
            }
        }
        // A missing id is only logged; −1 is returned to the caller.
        if (index == -1)
        {
            Debug.Log( $"ERROR | id : {id} が存在しません。" );
        }
        return index;
    }

    private    GameData.AreaData      getAreaData( int columnIndex, int offset )
    {
        var areaData     =   new GameData.AreaData();

        Debug.Log( csvDatas[6 + offset][columnIndex] );
        // Exact, case-sensitive match, so only the text "true" counts; "True" reads as false.
        areaData.isUnique    =   String.Equals( "true", csvDatas[6 + offset][columnIndex] );
        // Range counts are parsed as integers; the Piece check methods treat 0 as no cells.
        areaData.forward     =   int.Parse( csvDatas[7 + offset][columnIndex] );
        areaData.backward    =   int.Parse( csvDatas[8 + offset][columnIndex] );
        areaData.side        =   int.Parse( csvDatas[9 + offset][columnIndex] );
        areaData.diagoFront  =   int.Parse( csvDatas[10 + offset][columnIndex] );
        areaData.diagoBack   =   int.Parse( csvDatas[11 + offset][columnIndex] );
        areaData.amount      =   int.Parse( csvDatas[12 + offset][columnIndex] );
        areaData.isFilled    =   String.Equals( "true", csvDatas[13 + offset][columnIndex] );
        areaData.isStraight  =   String.Equals( "true", csvDatas[14 + offset][columnIndex] );

        return  areaData;
    }

    private    GameData.EffectData     getEffectData( int columnIndex, int offset )
    {
        var effectData   =   new GameData.EffectData();

        // The number in the cell is matched against the Type enum values; any other number is
        // logged and leaves `type` at its default value.
        switch ( int.Parse( csvDatas[26 + offset][columnIndex] ))
        {
            case (int)GameData.EffectData.Type.MagicActivation:
            effectData.type     =   GameData.EffectData.Type.MagicActivation;
            break;
            case (int)GameData.EffectData.Type.StatusChange:
            effectData.type     =   GameData.EffectData.Type.StatusChange;
            break;
            default:
            Debug.Log( "ERROR | 想定外の数値が入力されたので、effectData.typeは未割当です。" );
            break;
        }
        // Same scheme for the trigger row; there are five accepted Trigger values.
        switch ( int.Parse( csvDatas[27 + offset][columnIndex] ))
        {
            case (int)GameData.EffectData.Trigger.WhenSummoned:
            effectData.trigger     =   GameData.EffectData.Trigger.WhenSummoned;
            break;
            case (int)GameData.EffectData.Trigger.WhenAttacking:
            effectData.trigger     =   GameData.EffectData.Trigger.WhenAttacking;
            break;
            case (int)GameData.EffectData.Trigger.WhenMoving:
            effectData.trigger     =   GameData.EffectData.Trigger.WhenMoving;
            break;
            case (int)GameData.EffectData.Trigger.WhenDestroyed:
            effectData.trigger     =   GameData.EffectData.Trigger.WhenDestroyed;
            break;
            case (int)GameData.EffectData.Trigger.others:
            effectData.trigger     =   GameData.EffectData.Trigger.others;
            break;
            default:
            Debug.Log( "ERROR | 想定外の数値が入力されたので、effectData.triggerは未割当です。" );
            break;
        }

        return  effectData;
    }

    private    Sprite  getCharacterSprite( int columnIndex, int offset )
    {
        // Called with offset 35, so the offset here is the row itself rather than a shift.
        var fileName    =   csvDatas[offset][columnIndex];
        Debug.Log( fileName );
        // Looks under Resources/CardImage by file name; an unknown name yields no sprite.
        return Resources.Load<Sprite>( "CardImage/" + fileName );
    }

    public  GameData.CharacterData   getCharacterData( int id ) 
    {
        // Loads on demand, so lookups work even if Start never ran on this instance.
        if ( csvDatas.Count == 0 )  readCSV();
        var characterData   =   new GameData.CharacterData();

        // Every field below reads this same column.
        int     columnIndex =   getColumnIndex( id );

        characterData.id            =   id;
        characterData.name          =   csvDatas[1][columnIndex];
        characterData.cost          =   int.Parse( csvDatas[2][columnIndex] );
        characterData.hp            =   int.Parse( csvDatas[3][columnIndex] );
        characterData.power         =   int.Parse( csvDatas[4][columnIndex] );
        // The attack area uses offset 0 and the move area offset 10, so the two blocks are ten
        // rows apart.
        characterData.attackArea    =   getAreaData( columnIndex, (int)AreaType.attack );
        characterData.moveArea      =   getAreaData( columnIndex, (int)AreaType.move );
        characterData.effect1       =   getEffectData( columnIndex, (int)EffectType.effect1 );
        characterData.effect2       =   getEffectData( columnIndex, (int)EffectType.effect2 );
        characterData.effect3       =   getEffectData( columnIndex, (int)EffectType.effect3 );
        characterData.sprite        =   getCharacterSprite( columnIndex, 35 );

        return characterData;
    }
}
