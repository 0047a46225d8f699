using UnityEngine;

/// <summary>
/// Serializable so Unity stores its public fields. Board layouts are nested JSON strings that
/// default to empty rather than null.
/// </summary>
[System.Serializable]
public class LevelData {
    
    public int gid; //레벨번호
    public int bringdown_max_count; //생성할 수 있는 최대 브링다운 블럭 개수
    public int game_mode;
    public int star_point_1;
    public int star_point_2;
    public int star_point_3;
    public int move;
    public int moves_crystal;
    public float startTimeStamp;
    public string tile = string.Empty;          //타일 JSON
    public string tile_cover_data = string.Empty;          //타일 커버 JSON
    public string block_data = string.Empty;    //블럭 JSON
    public string block_cover_data = string.Empty;    //블럭 커버 JSON
    public string drop_block_data = string.Empty;    //블럭 JSON
    public string drop_rate = string.Empty;         //드랍순위 JSON
    public string goal_data = string.Empty;      //목표 JSON
    public string block_generator_data = string.Empty;       //BlockGenerator JSON
    public string general_generator = string.Empty;         //GeneralGenerator 타일정보 JSON
}
