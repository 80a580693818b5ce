<?xml version="1.0" encoding="utf-8"?>
<!-- Work order preview: the TASKS row of the work order (one line per filled column) and its notes (TASKNOTE rows),
     as written by Administration.GetPreviewReport. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:template match="/preview">
    <html>
      <head>
        <title>Work order <xsl:value-of select="@id"/></title>
      </head>
      <body>
        <h1>Work order <xsl:value-of select="@id"/></h1>
        <xsl:if test="record/field[@name='SUMMARY']">
          <h2><xsl:value-of select="record/field[@name='SUMMARY']"/></h2>
        </xsl:if>
        <table class="fields">
          <xsl:for-each select="record/field[@name != 'LOCKEDBY']">
            <tr>
              <th align="left"><xsl:value-of select="@name"/></th>
              <td><xsl:value-of select="."/></td>
            </tr>
          </xsl:for-each>
        </table>
        <h2>Notes</h2>
        <xsl:choose>
          <xsl:when test="children/record">
            <xsl:for-each select="children/record">
              <div class="note">
                <p>
                  <b><xsl:value-of select="field[@name='CREATEDBY']"/></b>
                  <xsl:text> </xsl:text>
                  <i><xsl:value-of select="field[@name='CREATEDDATE']"/></i>
                </p>
                <p><xsl:value-of select="field[@name='NOTETEXT']"/></p>
              </div>
            </xsl:for-each>
          </xsl:when>
          <xsl:otherwise>
            <p>No notes.</p>
          </xsl:otherwise>
        </xsl:choose>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
