/*
 * Holds one string per sound cue: background music, UI effects, bird speech lines, club blows,
 * collision surfaces, lie results, score announcements and fanfares. XmlSerializer reads and
 * writes these as attributes of a single element, so the whole set fits on one XML tag.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer builds this through the implicit public parameterless constructor; adding a
/// constructor with parameters would also require declaring one without.
/// </summary>
public class SoundData
{
    /// <summary>
    /// No XmlAttribute gives a name, so each attribute name in the XML is the field name exactly;
    /// renaming a field changes the expected key, and an existing file's value for it is then
    /// ignored.
    /// </summary>
    [XmlAttribute]
    public string bgm_tempo_slow;

    [XmlAttribute]
    public string bgm_tempo_fast;

    [XmlAttribute]
    public string effect_move_cursor;

    [XmlAttribute]
    public string effect_click_menu;

    [XmlAttribute]
    public string effect_get_point;

    [XmlAttribute]
    public string effect_change_dir;

    /// <summary>
    /// The bird speech fields form six groups of three; each is a separate attribute, and the
    /// numbering exists only in the names.
    /// </summary>
    [XmlAttribute]
    public string speech_bird1_1;
    [XmlAttribute]
    public string speech_bird1_2;
    [XmlAttribute]
    public string speech_bird1_3;

    [XmlAttribute]
    public string speech_bird2_1;
    [XmlAttribute]
    public string speech_bird2_2;
    [XmlAttribute]
    public string speech_bird2_3;

    [XmlAttribute]
    public string speech_bird3_1;
    [XmlAttribute]
    public string speech_bird3_2;
    [XmlAttribute]
    public string speech_bird3_3;

    [XmlAttribute]
    public string speech_bird4_1;
    [XmlAttribute]
    public string speech_bird4_2;
    [XmlAttribute]
    public string speech_bird4_3;

    [XmlAttribute]
    public string speech_bird5_1;
    [XmlAttribute]
    public string speech_bird5_2;
    [XmlAttribute]
    public string speech_bird5_3;

    [XmlAttribute]
    public string speech_bird6_1;
    [XmlAttribute]
    public string speech_bird6_2;
    [XmlAttribute]
    public string speech_bird6_3;

    [XmlAttribute]
    public string effect_ready_zone;

    [XmlAttribute]
    public string effect_ready_shot;

    [XmlAttribute]
    public string effect_ready;

    /// <summary>
    /// One blow effect per club kind, plus a separate one for a bunker shot.
    /// </summary>
    [XmlAttribute]
    public string effect_blow_driver;

    [XmlAttribute]
    public string effect_blow_wood;

    [XmlAttribute]
    public string effect_blow_iron;

    [XmlAttribute]
    public string effect_blow_wedge;

    [XmlAttribute]
    public string effect_blow_bunker_shot;

    [XmlAttribute]
    public string effect_blow_putter;

    [XmlAttribute]
    public string speech_ball_flight;

    [XmlAttribute]
    public string effect_hole_in;

    /// <summary>
    /// Collision fields are listed per surface; an attribute absent from the XML leaves its field
    /// null rather than empty.
    /// </summary>
    [XmlAttribute]
    public string effect_collision_green;

    [XmlAttribute]
    public string effect_collision_fairway;

    [XmlAttribute]
    public string effect_collision_rough;

    [XmlAttribute]
    public string effect_collision_bunker;
    [XmlAttribute]
    public string effect_collision_rock_road;

    [XmlAttribute]
    public string effect_collision_tree;

    [XmlAttribute]
    public string effect_collision_leaf;

    [XmlAttribute]
    public string effect_collision_water;

    [XmlAttribute]
    public string effect_ob;

    [XmlAttribute]
    public string effect_hazard;

    [XmlAttribute]
    public string effect_fairway;

    [XmlAttribute]
    public string effect_rough;

    [XmlAttribute]
    public string effect_bunker;

    /// <summary>
    /// Score fields run from par up to hole-in-one, then through the bogey steps and double par;
    /// the order of attributes in the XML need not match this field order.
    /// </summary>
    [XmlAttribute]
    public string effect_score_par;

    [XmlAttribute]
    public string effect_score_birdie;

    [XmlAttribute]
    public string effect_score_eagle;

    [XmlAttribute]
    public string effect_score_albatross;

    [XmlAttribute]
    public string effect_score_holeinone;

    [XmlAttribute]
    public string effect_score_bogey;
    [XmlAttribute]
    public string effect_score_double_bogey;
    [XmlAttribute]
    public string effect_score_triple_bogey;
    [XmlAttribute]
    public string effect_score_quardruple_bogey;

    [XmlAttribute]
    public string effect_score_doublepar;

    [XmlAttribute]
    public string speech_fanfare_birdie;

    [XmlAttribute]
    public string speech_fanfare_eagle;

    [XmlAttribute]
    public string speech_fanfare_victory;

    [XmlAttribute]
    public string datamode_result;

    [XmlAttribute]
    public string effect_perfect;

    [XmlAttribute]
    public string effect_good;

    
}
